/*
 * Checks GuidUtility.Create against known RFC 4122 version-5 UUIDs, which are name-based on a
 * namespace GUID.
 */
using System;
using RenbeDor.Extensions;
using Xunit;

namespace RenbeDor.Tests.Core
{
    public class GuidUtilityTests
    {
        [Fact]
        public void CreateGivesTheRfc4122Version5Uuid()
        {
            // uuid.uuid5(uuid.NAMESPACE_DNS, "python.org") and uuid.uuid5(uuid.NAMESPACE_URL, ...) in Python.
            var dnsNamespace = new Guid("6ba7b810-9dad-11d1-80b4-00c04fd430c8");
            Assert.Equal(new Guid("886313e1-3b8a-5372-9b90-0c9aee199e5d"), GuidUtility.Create(dnsNamespace, "python.org"));
            // The second case uses GuidUtility's own URL namespace with a script path as the name.
            Assert.Equal(new Guid("52cf3d47-7ad2-5e88-8d88-0ea44ac22863"), GuidUtility.Create(GuidUtility.UrlNamespace, "Programmable Objects/dbo/Views/vOrders.sql"));
        }
    }
}

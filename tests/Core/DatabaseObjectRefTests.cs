/*
 * Checks that SqlObjectString, parsed back by the one-argument constructor, round-trips both the
 * type and a qualified name containing a space.
 */
using System;
using RenbeDor.Entities;
using Xunit;

namespace RenbeDor.Tests.Core
{
    public class DatabaseObjectRefTests
    {
        [Fact]
        public void SqlObjectStringRoundTrips()
        {
            var reference = new DatabaseObjectRef("Table", "[dbo].[Order Lines]");

            var parsed = new DatabaseObjectRef(reference.SqlObjectString);

            Assert.Equal("Table", parsed.SqlObjectType);
            Assert.Equal("[dbo].[Order Lines]", parsed.SqlObjectQualifiedName);
            Assert.Equal(reference.SqlObjectString, parsed.SqlObjectString);
            // A bare qualified name with no type part must fail to parse; any exception type is
            // accepted.
            Assert.ThrowsAny<Exception>(() => new DatabaseObjectRef("[dbo].[Orders]"));
        }
    }
}

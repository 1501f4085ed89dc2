/*
 * Builds one Autofac container from the analytics and licensing modules and checks which ISentry
 * the licensing module hands out for each value of the BuildingInsideVisualStudio parameter.
 */
using Autofac;
using RenbeDor.Analytics;
using RenbeDor.Licensing;
using RenbeDor.Licensing.Facade;
using Xunit;

namespace RenbeDor.Tests.Activation
{
    [Collection("Windows Forms")]
    public class LicensingModuleTests
    {
        [Fact]
        public void InsideVisualStudioTheRefusingLicenceServerDeniesAccessWhileOutsideItIsOpen()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<AnalyticsModule>();
            builder.RegisterModule<LicensingModule>();
            using (var container = builder.Build())
            {
                // The flag is given as a named parameter at resolve time, so one container yields
                // both sentries: inside Visual Studio access is denied, because the issued licence
                // is not activated, while outside an OpenSentry grants access anyway.
                var inside = container.Resolve<ISentry>(new NamedParameter("BuildingInsideVisualStudio", true));
                var outside = container.Resolve<ISentry>(new NamedParameter("BuildingInsideVisualStudio", false));

                // No grace period runs outside Visual Studio Enterprise, so the licence decides.
                Assert.True(container.Resolve<IGracePeriod>().IsOver);
                Assert.False(container.Resolve<ILicensor>().IssueLicence().IsActivated);
                Assert.False(inside.GrantsAccess());
                Assert.IsType<OpenSentry>(outside);
                Assert.True(outside.GrantsAccess());
            }
        }
    }
}

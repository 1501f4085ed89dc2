/*
 * Registers the licensing services with an Autofac container, each as one shared instance, and
 * picks which ISentry a caller receives at resolve time. Resolving ISentry with no parameters, or
 * with "BuildingInsideVisualStudio" set to true, yields the shared LicensingSentry; when that flag
 * is false it yields an OpenSentry.
 */
using System.Linq;
using Autofac;
using Autofac.Core;
using RenbeDor.Licensing.Zalrilio;

namespace RenbeDor.Licensing.Facade
{
    public class LicensingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LicensingClientWrapper>()
                .SingleInstance();

            builder.RegisterType<ZalrilioLicensor>()
                .As<ILicensor>()
                .SingleInstance();

            builder.RegisterType<ZalrilioTrial>()
                .As<Trial>()
                .SingleInstance();

            // Registered only as itself, so requests for ISentry go through the factory below
            // rather than straight to this type.
            builder.RegisterType<LicensingSentry>()
                .AsSelf()
                .SingleInstance();

            builder.RegisterType<Admitter>()
                .As<IAdmitter>()
                .SingleInstance();

            builder.RegisterType<Clock>()
                .As<IClock>()
                .SingleInstance();

            builder.RegisterType<Registry>()
                .As<IRegistry>()
                .SingleInstance();

            builder.RegisterType<GracePeriodWrapper>()
                .As<IGracePeriod>()
                .SingleInstance();


            // This registration is not SingleInstance, so the lambda runs on every resolve and
            // each OpenSentry it returns is new.
            builder.Register<ISentry>((ctx, parameters) =>
                {
                    // There's no way of getting directly at
                    // the "can finish startup" method on the lifetime
                    // scope. Capture a special parameter to indicate
                    // if we're in a VS session.
                    if (!parameters.Any() || parameters.Named<bool>("BuildingInsideVisualStudio"))
                    {
                        return ctx.Resolve<LicensingSentry>();
                    }

                    return new OpenSentry();
                })
                .As<ISentry>();
        }
    }
}

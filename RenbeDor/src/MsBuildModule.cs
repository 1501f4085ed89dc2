/*
 * Autofac module that registers the project settings storage and six feature types. Resolving
 * IEnumerable<IProFeature> yields all six features, while resolving a single IProFeature yields
 * the last one registered, ClrAssembliesFeature.
 */
using Autofac;
using RenbeDor.Features;
using RenbeDor.Settings;

namespace RenbeDor
{
    public class MsBuildModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ProjectSettingsStorage>().As<IProjectSettingsStorage>();
            builder.RegisterType<ProgrammableObjectsFeature>().As<IProFeature>();
            builder.RegisterType<OfflineSchemaModelFeature>().As<IProFeature>();
            builder.RegisterType<StaticDataFeature>().As<IProFeature>();
            builder.RegisterType<SqlCompareFiltersFeature>().As<IProFeature>();
            builder.RegisterType<SqlCompareOptionsFeature>().As<IProFeature>();
            builder.RegisterType<ClrAssembliesFeature>().As<IProFeature>();
        }
    }
}

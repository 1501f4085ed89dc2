/*
 * Lazily builds one process-wide Autofac container from a shared builder. RegisterExtraModules
 * adds modules to that builder, and the first read of Instance adds the analytics, licensing and
 * MsBuild modules, registers the container itself and builds it. Extra modules must be registered
 * before Instance is first read; anything registered afterwards goes into the builder but is never
 * built.
 */
using System.Linq;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using RenbeDor.Analytics;
using RenbeDor.Licensing.Facade;

namespace RenbeDor
{
    public static class RenbeDorContainer
    {
        private static IContainer _instance;
        private static ContainerBuilder _builder;
        public static bool IsVisualStudioContainer = false;

        public static bool IsInitialised => _instance != null;

        public static IContainer Instance
        {
            get
            {
                if (!IsInitialised)
                {
                    //Hook in modules from this project
                    Builder.RegisterModule<AnalyticsModule>();
                    Builder.RegisterModule<LicensingModule>();

                    //register the module workaround class for the msbuild tasks
                    Builder.RegisterModule<MsBuildModule>();
                    
                    // Lets components resolve the container itself. The delegate reads Instance
                    // only at resolve time, after _instance has been set, so it does not trigger a
                    // second build.
                    Builder.Register(c => Instance);

                    _instance = Builder.Build(ContainerBuildOptions.None);
                }

                return _instance;
            }
        }

        private static ContainerBuilder Builder => _builder ?? (_builder = new ContainerBuilder());

        public static void RegisterExtraModules(params Module[] modules)
        {
            foreach (var module in modules)
            {
                Builder.RegisterModule(module);
            }
        }
    }
}

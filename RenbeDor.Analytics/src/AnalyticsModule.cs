using Autofac;
using RenbeDor.Analytics;

// ReSharper disable once CheckNamespace
namespace RenbeDor.Analytics
{
    /// <summary>
    /// Autofac module that registers the analytics services: the usage session, the FUR reporting
    /// service and reporter factory, the local event log, the component identifier and crash reporting.
    /// </summary>
    public class AnalyticsModule : Module
    {
        private readonly object _sessionLock = new object();
        private AnalyticsUsageSession _usageSession;

        public AnalyticsModule()
        {
        }

        protected override void Load(ContainerBuilder builder)
        {
            // The local event log is written only when the pfurEventLog registry value names a file.
            builder.Register(c => AnalyticsSystemSettings.PfurEventLog() is string fileName
                    ? (IFileReportingService)new FileReportingService(fileName)
                    : new NullFileReportingService())
                .As<IFileReportingService>().SingleInstance();

            // Only a default: a component identifier registered before this module is kept.
            builder.RegisterType<NullComponentIdentifier>().As<IComponentIdentifier>().PreserveExistingDefaults();

            // One usage session is shared until it is disposed (a task disposes its reporting service
            // when it ends outside Visual Studio); the next resolve starts a new session, so later
            // tasks in the same MSBuild process never report to an ended one.
            builder.Register(c => CurrentUsageSession(c)).As<IAnalyticsUsageSession>();
            builder.RegisterType<FurReportingService>().As<IFurReportingService>().ExternallyOwned();
            builder.RegisterType<FurReporterFactory>().As<IFurReporterFactory>();
            builder.RegisterType<RaygunExceptionReporter>().As<IExceptionReporter>();
        }

        private IAnalyticsUsageSession CurrentUsageSession(IComponentContext context)
        {
            lock (_sessionLock)
            {
                if (_usageSession == null || _usageSession.IsEnded)
                {
                    _usageSession = new AnalyticsUsageSession(context.Resolve<IFileReportingService>(),
                        context.Resolve<IComponentIdentifier>());
                }
                return _usageSession;
            }
        }
    }
}

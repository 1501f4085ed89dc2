using System;
using Autofac;
using RenbeDor.Analytics;
using RenbeDor.Licensing.Facade;
using RenbeDor.MsBuild;
using RenbeDor.MsBuild.Performers;
using ZalriLio.Versioning.Core.BuildExecution;
using ZalriLio.Versioning.Core.BuildExecution.Building;
using ZalriLio.Versioning.Core.BuildExecution.Cleaning;
using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.BuildExecution.Exceptions;
using ZalriLio.Versioning.Core.BuildExecution.Patching;

namespace ZalriLio.Versioning.Core.EngineFacade
{
    /// <summary>
    /// Process-wide container of the task performers, built on first use. Each task run opens a
    /// scope on it that adds the task's own logger, log and build engine.
    /// </summary>
    public static class EngineContainer
    {
        private static readonly Lazy<IContainer> _instance = new Lazy<IContainer>(Build);

        public static IContainer Instance => _instance.Value;

        private static IContainer Build()
        {
            var builder = new ContainerBuilder();
            // The licence sentry is a single instance that needs the analytics session, so both
            // modules sit here rather than in a task's scope.
            builder.RegisterModule<AnalyticsModule>();
            builder.RegisterModule<LicensingModule>();
            // The sentry's usage reports come from MSBuild, as the task scopes' reports do.
            builder.RegisterType<MsBuildComponentIdentifier>().As<IComponentIdentifier>();

            builder.RegisterType<BuildExceptionHandler>().As<IBuildExceptionHandler>();
            builder.RegisterType<BuildTaskPerformer>().As<ITaskPerformer<BuildTaskRequest, BuildTaskResult>>();
            builder.RegisterType<PatchTaskPerformer>().As<ITaskPerformer<PatchTaskRequest, PatchTaskResult>>();
            builder.RegisterType<DeployTaskPerformer>().As<ITaskPerformer<DeployTaskRequest, TaskResult>>();
            builder.RegisterType<CleanTaskPerformer>().As<ITaskPerformer<CleanTaskRequest, TaskResult>>();
            return builder.Build();
        }
    }
}

/*
 * Autofac module that wires the services the database MSBuild tasks resolve: the analytics and
 * versioning project modules, the task's logger under two interfaces, a fallback canceller, the
 * database project provider and the component identifier.
 */
using System;
using Autofac;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Container;
using ZalriLio.Versioning.Engine.Api;
using RenbeDor.Analytics;
using RenbeDor.MsBuild.Contracts;
using RenbeDor.MsBuild.Services;

namespace RenbeDor.MsBuild
{
    public class MsBuildModule : Module
    {
        private readonly ILogger _log;

        public MsBuildModule(ILogger log)
        {
            // A null logger is rejected at construction, so Load never registers null.
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule<AnalyticsModule>();
            builder.RegisterModule<MsBuildVersioningProjectModule>();

            // One logger instance serves both interfaces, so build output and log messages go
            // through the same MSBuild logging wrapper.
            builder.RegisterInstance(_log)
                .As<ILogger>()
                .As<IBuildOutput>();

            // IfNotRegistered keeps any canceller registered elsewhere in the container;
            // NullTaskCanceller is used only when none exists.
            builder.RegisterType<NullTaskCanceller>().As<ITaskCanceller>().IfNotRegistered(typeof(ITaskCanceller));

            builder.RegisterType<DatabaseProjectProvider>().As<IDatabaseProjectProvider>();
            builder.RegisterType<MsBuildComponentIdentifier>().As<IComponentIdentifier>();
        }
    }
}

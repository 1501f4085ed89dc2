using System;
using System.IO;
using System.Linq;
using Autofac;
using Microsoft.Win32;
using RenbeDor.Analytics;
using Xunit;

// Every container that loads AnalyticsModule (the MSBuild and licensing tests build them too) reads
// the pfurEventLog value that the first test below sets, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenbeDor.Tests.Analytics
{
    [Collection("Registry")]
    public class AnalyticsModuleTests
    {
        // Two MSBuild tasks in one process, each as RenbeDorTask resolves and disposes its
        // services: the pfurEventLog registry value turns on the local event log, and the second
        // task reports to a new usage session, not the one the first task ended.
        [Fact]
        public void FileReportingServiceLogsEventsOfEachTaskInItsOwnSession()
        {
            var logFile = Path.Combine(Path.GetTempPath(), "RenbeDorTests_" + Guid.NewGuid().ToString("N") + ".log");
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var key = baseKey.CreateSubKey(AnalyticsRegistryConstants.RegistryKeyPath))
            {
                key.SetValue(AnalyticsRegistryConstants.PfurEventLog, logFile);
                try
                {
                    var builder = new ContainerBuilder();
                    builder.RegisterModule<AnalyticsModule>();
                    using (var container = builder.Build())
                    {
                        for (var task = 0; task < 2; task++)
                        {
                            var service = container.Resolve<IFurReportingService>();
                            var reporter = container.Resolve<IFurReporterFactory>().Create("ms-build");
                            reporter.RecordFurEvent("DbBuild.Started");
                            reporter.RecordPurEvent(PurEvent.BuildStarted);
                            service.Dispose();
                        }
                    }
                }
                finally
                {
                    key.DeleteValue(AnalyticsRegistryConstants.PfurEventLog, false);
                }
            }

            var lines = File.ReadAllLines(logFile).Where(line => line != "").ToList();
            File.Delete(logFile);
            var oneTask = new[] { "Started usage session", "ms-build.db-build.started", "PUR-BuildStarted", "Ended usage session" };
            var expected = oneTask.Concat(oneTask).ToList();
            Assert.Equal(expected.Count, lines.Count);
            for (var i = 0; i < lines.Count; i++)
                Assert.EndsWith(" " + expected[i], lines[i]);
        }

        // On a first run the usage client's key does not exist yet: starting a session creates it
        // and copies the legacy user id into it.
        [Fact]
        public void StartingASessionMovesTheLegacyUserIdIntoANewUsageClientKey()
        {
            var userId = Guid.NewGuid();
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            {
                baseKey.DeleteSubKeyTree(AnalyticsRegistryConstants.UsageClientKeyPath, false);
                using (var key = baseKey.CreateSubKey(AnalyticsRegistryConstants.RegistryKeyPath))
                {
                    key.SetValue(AnalyticsRegistryConstants.UserIdentifierKeyName, userId.ToString("N"));
                    try
                    {
                        var builder = new ContainerBuilder();
                        builder.RegisterModule<AnalyticsModule>();
                        using (var container = builder.Build())
                        {
                            container.Resolve<IAnalyticsUsageSession>();
                        }
                        using (var usageClientKey = baseKey.OpenSubKey(AnalyticsRegistryConstants.UsageClientKeyPath))
                        {
                            Assert.Equal(userId.ToString("D"), usageClientKey?.GetValue("featureuser"));
                        }
                    }
                    finally
                    {
                        key.DeleteValue(AnalyticsRegistryConstants.UserIdentifierKeyName, false);
                        baseKey.DeleteSubKeyTree(AnalyticsRegistryConstants.UsageClientKeyPath, false);
                    }
                }
            }
        }

        // The null identifier is only a default: one registered before the module is kept.
        [Fact]
        public void ComponentIdentifierRegisteredEarlierIsKept()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new HostIdentifier()).As<IComponentIdentifier>();
            builder.RegisterModule<AnalyticsModule>();
            using (var container = builder.Build())
            {
                Assert.IsType<HostIdentifier>(container.Resolve<IComponentIdentifier>());
            }
            var alone = new ContainerBuilder();
            alone.RegisterModule<AnalyticsModule>();
            using (var container = alone.Build())
            {
                Assert.IsType<NullComponentIdentifier>(container.Resolve<IComponentIdentifier>());
            }
        }

        private class HostIdentifier : IComponentIdentifier
        {
            public string Identifier => "Host";
        }
    }
}

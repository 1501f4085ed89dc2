/*
 * Wraps a usage-client session for one stretch of reporting. The constructor migrates any older
 * user id, then starts a session tagged with the hosting component, and every report call forwards
 * to that session. Disposal ends the underlying session once and sets IsEnded, which the module
 * checks to decide whether to hand out a fresh session. Start and end are logged through the file
 * reporting service.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZalriLio.Usage.Client;

namespace RenbeDor.Analytics
{
    public class AnalyticsUsageSession : IAnalyticsUsageSession
    {
        private readonly IFileReportingService _fileReportingService;
        private readonly IDisposableUsageSession _usageSession;
        private bool _cleanedUp;

        public AnalyticsUsageSession(IFileReportingService fileReportingService, IComponentIdentifier componentIdentifier)
        {
            _fileReportingService = fileReportingService;
            // Runs before the session starts, so a migrated id is already in the registry when the
            // usage client is created.
            UserIdMigrator.TryToMigrateUserIdIfAppropriate();

            var usageSessionFactory = new UsageSessionFactory("renbedor", Assembly.GetExecutingAssembly().GetName().Version,
                new DefaultUsageLogger(fileReportingService.LogInformation, fileReportingService.LogError))
            {
                DisposalTimeOut = TimeSpan.FromMilliseconds(500)
            };
            // With the default NullComponentIdentifier this value is "<Unknown>".
            var properties = new Dictionary<string, string> {{ "hostingAppName", componentIdentifier.Identifier }};
            _usageSession = usageSessionFactory.StartUsageSession(properties);
            fileReportingService.LogInformation("Started usage session");
        }

        internal bool IsEnded => _cleanedUp;

        public bool? IsPurEnabled => _usageSession.IsPurEnabled;

        public void ReportProductUsage(string eventType)
        {
            _usageSession.ReportProductUsage(eventType);
        }

        public void ReportFeatureUsage(string eventType, object payload)
        {
            _usageSession.ReportFeatureUsage(eventType, payload);
        }

        public void ReportLicenceInfomation(
            IDictionary<string, object> identifiableLicenceInformation,
            IDictionary<string, object> nonIdentifiableLicenceInformation)
        {
            _usageSession.ReportLicenceInfomation(identifiableLicenceInformation,
                nonIdentifiableLicenceInformation);
        }

        public void Dispose()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            // Repeat Dispose calls return here, so the session is disposed and its end logged only
            // once.
            if (_cleanedUp)
                return;

            _usageSession.Dispose();

            _cleanedUp = true;
            _fileReportingService.LogInformation("Ended usage session");
        }
    }
}

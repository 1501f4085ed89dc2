// Stand-in for the maker's usage-reporting client (ZalriLio.Usage.Client): it sends nothing anywhere, and logs an error for events sent to an ended session.
using System;
using System.Collections.Generic;

namespace ZalriLio.Usage.Client
{
    public interface IUsageLogger
    {
        void LogInformation(string message);
        void LogError(string message, Exception exception);
    }

    public class DefaultUsageLogger : IUsageLogger
    {
        private readonly Action<string> _logInformation;
        private readonly Action<string, Exception> _logError;

        public DefaultUsageLogger(Action<string> logInformation, Action<string, Exception> logError)
        {
            _logInformation = logInformation;
            _logError = logError;
        }

        public void LogInformation(string message) => _logInformation(message);
        public void LogError(string message, Exception exception) => _logError(message, exception);
    }

    public interface IDisposableUsageSession : IDisposable
    {
        bool? IsPurEnabled { get; }
        void ReportProductUsage(string eventType);
        void ReportFeatureUsage(string eventType, object payload);
        void ReportLicenceInfomation(IDictionary<string, object> identifiableInformation,
            IDictionary<string, object> nonIdentifiableInformation);
    }

    public class UsageSessionFactory
    {
        private readonly IUsageLogger _logger;

        public UsageSessionFactory(string productName, Version productVersion, IUsageLogger logger)
        {
            _logger = logger;
        }

        public TimeSpan DisposalTimeOut { get; set; }

        public IDisposableUsageSession StartUsageSession(IDictionary<string, string> sessionProperties)
        {
            return new UsageSession(_logger);
        }

        private class UsageSession : IDisposableUsageSession
        {
            private readonly IUsageLogger _logger;
            private bool _disposed;

            public UsageSession(IUsageLogger logger)
            {
                _logger = logger;
            }

            // This client accepts product usage events for as long as the session runs.
            public bool? IsPurEnabled => true;

            public void ReportProductUsage(string eventType) => Record($"product {eventType}");

            public void ReportFeatureUsage(string eventType, object payload) => Record($"feature {eventType}");

            public void ReportLicenceInfomation(IDictionary<string, object> identifiableInformation,
                IDictionary<string, object> nonIdentifiableInformation) => Record("licence");

            public void Dispose()
            {
                _disposed = true;
            }

            private void Record(string usageEvent)
            {
                if (_disposed)
                {
                    _logger.LogError($"Usage event ({usageEvent}) after the session ended", new ObjectDisposedException(nameof(UsageSession)));
                }
            }
        }
    }
}

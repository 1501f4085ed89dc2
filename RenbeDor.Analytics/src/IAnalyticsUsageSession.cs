/*
 * Reporting surface of a usage session. Disposing it ends the session, and IsPurEnabled exposes
 * the underlying session's nullable setting.
 */
using System;
using System.Collections.Generic;

namespace RenbeDor.Analytics
{
    public interface IAnalyticsUsageSession : IDisposable
    {
        bool? IsPurEnabled { get; }
        void ReportProductUsage(string eventType);
        void ReportFeatureUsage(string eventType, object payload);
        void ReportLicenceInfomation(IDictionary<string, object> identifiableLicenceInformation,
            IDictionary<string, object> nonIdentifiableLicenceInformation);
    }
}

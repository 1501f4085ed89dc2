/*
 * Service that FUR reporters forward events to, which also carries licence information. It is
 * disposable, and the implementation's Dispose ends the usage session.
 */
using System;
using System.Collections.Generic;

namespace RenbeDor.Analytics
{
    public interface IFurReportingService : IDisposable
    {
        void SendFurEvent(string eventName, Dictionary<string, object> properties);
        void SendPurEvent(PurEvent purEvent);
        void ReportLicenceInformation(IDictionary<string, object> identifiableLicenceInformation,
            IDictionary<string, object> nonIdentifiableLicenceInformation);
    }
}

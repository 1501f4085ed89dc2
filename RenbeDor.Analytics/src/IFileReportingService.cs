/*
 * Local log sink for events and messages, with a file-backed or no-op implementation chosen at
 * registration.
 */
using System;
using System.Collections.Generic;

namespace RenbeDor.Analytics
{
    public interface IFileReportingService
    {
        void SendFurEvent(string eventName, Dictionary<string, object> properties);
        void SendPurEvent(PurEvent purEvent);
        void LogInformation(string info);
        void LogError(string error, Exception exception);
    }
}

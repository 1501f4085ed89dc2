/*
 * No-op log sink, registered when no pfurEventLog registry value names a file, so every call is
 * discarded.
 */
using System;
using System.Collections.Generic;

namespace RenbeDor.Analytics
{
    internal class NullFileReportingService : IFileReportingService
    {
        public void SendFurEvent(string eventName, Dictionary<string, object> properties) { }
        public void SendPurEvent(PurEvent purEvent) { }
        public void LogInformation(string info) { }
        public void LogError(string error, Exception exception) { }
    }
}

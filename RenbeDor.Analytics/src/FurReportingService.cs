/*
 * Sends each FUR and PUR event both to the local file log and to the usage session, first
 * converting event names from PascalCase to lower-case hyphenated form. Disposing it ends the
 * usage session, after which the module gives the next resolve a new session.
 */
using System.Collections.Generic;

namespace RenbeDor.Analytics
{
    public class FurReportingService : IFurReportingService
    {
        private readonly IFileReportingService _fileReportingService;
        private readonly IAnalyticsUsageSession _usageSession;

        public FurReportingService(IAnalyticsUsageSession usageSession, IFileReportingService fileReportingService)
        {
            _usageSession = usageSession;
            _fileReportingService = fileReportingService;
        }

        public void SendFurEvent(string eventName, Dictionary<string, object> properties)
        {
            eventName = FormatEventName(eventName);
            _fileReportingService.SendFurEvent(eventName, properties);
            _usageSession.ReportFeatureUsage(eventName, properties);
        }

        public void SendPurEvent(PurEvent purEvent)
        {
            // The file log gets the raw enum name, as in "PUR-BuildStarted", while the session
            // gets "build-started".
            _fileReportingService.SendPurEvent(purEvent);
            var eventName = FormatEventName(purEvent.ToString());
            _usageSession.ReportProductUsage(eventName);
        }

        public void ReportLicenceInformation(
            IDictionary<string, object> identifiableLicenceInformation,
            IDictionary<string, object> nonIdentifiableLicenceInformation)
        {
            _usageSession.ReportLicenceInfomation(identifiableLicenceInformation,
                nonIdentifiableLicenceInformation);
        }

        public void Dispose()
        {
            _usageSession.Dispose();
        }

        private static string FormatEventName(string eventName)
        {
            var formattedEventName = string.Empty;
            var previousCharacterWasLowerCase = false;
            foreach (var character in eventName)
            {
                // A hyphen goes only between a lower-case letter and a following capital.
                // "ProjectBuilt" gives "project-built", but "ABCTest" gives "abctest" because no
                // lower-case letter comes before a capital.
                if (previousCharacterWasLowerCase && char.IsUpper(character))
                {
                    formattedEventName += "-";
                }
                formattedEventName += char.ToLowerInvariant(character);
                previousCharacterWasLowerCase = char.IsLower(character);
            }
            return formattedEventName;
        }
    }
}

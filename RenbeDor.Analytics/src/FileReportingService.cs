/*
 * Appends a timestamped line to a local log file for each event and log message. PUR events become
 * "PUR-" plus the enum name, and FUR events list their properties as key=value pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenbeDor.Analytics
{
    internal class FileReportingService : IFileReportingService
    {
        private readonly string _fileName;

        public FileReportingService(string fileName)
        {
            _fileName = fileName;
        }

        public void SendFurEvent(string eventName, Dictionary<string, object> properties)
        {
            SendEvent(eventName, properties);
        }

        public void SendPurEvent(PurEvent purEvent)
        {
            SendEvent($"PUR-{purEvent}");
        }

        public void LogInformation(string info)
        {
            LogToFile(info);
        }

        public void LogError(string error, Exception exception)
        {
            LogToFile($"{error}: {exception.Message}");
        }

        private void SendEvent(string eventName)
        {
            SendEvent(eventName, new Dictionary<string, object>());
        }

        private void SendEvent(string eventName, IDictionary<string, object> properties)
        {
            var propertiesMessage = string.Join(" ",
                properties.Select(x => $"{x.Key}={x.Value}"));

            // Trim drops the trailing space when there are no properties, giving
            // "PUR-ProjectLoaded" rather than "PUR-ProjectLoaded ".
            LogToFile($"{eventName} {propertiesMessage}".Trim());
        }

        private void LogToFile(string message)
        {
            try
            {
                using (var w = File.AppendText(_fileName))
                {
                    // Each entry starts with a line break, so there is no terminator after the
                    // last one. Line breaks inside the message become "; " so that each entry
                    // stays on a single line.
                    w.Write(Environment.NewLine);
                    w.Write($"{DateTime.Now} ");
                    w.Write(message
                        .Replace("\r\n", "; ")
                        .Replace("\r", "; ")
                        .Replace("\n", "; "));
                }
            }
            catch (Exception)
            {
                // Ignored. We do not want users of this library/application to receive errors.
            }
        }
    }
}

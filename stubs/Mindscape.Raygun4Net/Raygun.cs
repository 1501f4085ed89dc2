// Stand-in for Raygun crash reporting (Mindscape.Raygun4Net, not served on NuGet): Send writes the report to the trace output and sends nothing anywhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Mindscape.Raygun4Net
{
    public class RaygunSettings
    {
        public static RaygunSettings Settings { get; } = new RaygunSettings();

        public Uri ApiEndpoint { get; set; }

        public string ApiKey { get; set; }
    }

    public class RaygunClient
    {
        public string ApplicationVersion { get; set; }

        public void Send(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            Trace.WriteLine($"Crash report not sent to {RaygunSettings.Settings.ApiEndpoint} ({ApplicationVersion}, {string.Join(",", tags)}): {exception.GetType().FullName}");
        }
    }
}

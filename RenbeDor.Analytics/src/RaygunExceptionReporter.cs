/*
 * Reports exceptions to Raygun through one client shared by all instances and created once in the
 * static constructor. Each report carries two tags, a dev-or-user marker and the component
 * identifier. It also carries process and environment details gathered at the moment of the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Mindscape.Raygun4Net;

namespace RenbeDor.Analytics
{
    public class RaygunExceptionReporter : IExceptionReporter
    {
        private const string ProductionApiUrl = "https://raygun.reporting.example/renbedor/production/v1/entries";
        private static RaygunClient _client;
        private readonly IComponentIdentifier _componentIdentifier;

        static RaygunExceptionReporter()
        {
            // Runs once per AppDomain before first use, so every instance shares the same client
            // and settings.
            CreateRaygunClient();
        }

        public RaygunExceptionReporter(IComponentIdentifier componentIdentifier)
        {
            _componentIdentifier = componentIdentifier;
        }

        public void Report(Exception exception)
        {
            _client.Send(exception, GetTags().ToList(), GetCustomData());
        }

        private static Dictionary<string, object> GetCustomData()
        {
            // Built afresh on each Report call, so the current directory and other values reflect
            // the process at report time. The time zone entry is the daylight name while daylight
            // saving is in effect, and the standard name otherwise.
            return new Dictionary<string, object>()
            {
                {
                    "CLRVersion", Environment.Version.ToString()
                },
                {
                    "CommandLine", Environment.CommandLine
                },
                {
                    "CurrentDirectory", Environment.CurrentDirectory
                },
                {
                    "MainModule", Process.GetCurrentProcess().MainModule.FileVersionInfo
                },
                {
                    "OSVersionString", Environment.OSVersion.VersionString
                },
                {
                    "TimeZone",
                    TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now)
                        ? TimeZone.CurrentTimeZone.DaylightName
                        : TimeZone.CurrentTimeZone.StandardName
                },
                {
                    "UserDomainName", Environment.UserDomainName
                },
                {
                    "UserName", Environment.UserName
                }
    };
}

        private static void CreateRaygunClient()
        {
            // The endpoint and key go into the global settings before the client is constructed.
            RaygunSettings.Settings.ApiEndpoint = new Uri(ProductionApiUrl);
            RaygunSettings.Settings.ApiKey = "0";

            _client = new RaygunClient
            {
                ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };
        }

        private IEnumerable<string> GetTags()
        {
            // Any set RGDOMAIN variable tags the report "dev"; without it the tag is "user".
            yield return Environment.GetEnvironmentVariable("RGDOMAIN") != null ? "dev" : "user";
            yield return _componentIdentifier.Identifier;
        }
    }
}

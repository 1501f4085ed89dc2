using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using Microsoft.Build.Logging;

namespace MsBuildHost
{
    /// <summary>
    /// Builds a project with the real MSBuild engine in this process and a console logger:
    /// MsBuildHost &lt;project&gt; [Target[;Target]] [/p:Name=Value]...
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: MsBuildHost <project> [Target[;Target]] [/p:Name=Value]...");
                return 2;
            }

            // The engine takes its toolset folder (MSBuildBinPath) from the program named here, so
            // it is set before the engine starts.
            Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", Assembly.GetExecutingAssembly().Location);
            return Build(args[0], args.Skip(1).ToArray()) ? 0 : 1;
        }

        private static bool Build(string project, string[] options)
        {
            var properties = options.Where(x => x.StartsWith("/p:", StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Substring(3).Split(new[] { '=' }, 2))
                .ToDictionary(x => x[0], x => x.Length > 1 ? x[1] : string.Empty);
            var targets = options.Where(x => !x.StartsWith("/p:", StringComparison.OrdinalIgnoreCase))
                .SelectMany(x => x.Split(';')).ToArray();

            var parameters = new BuildParameters
            {
                Loggers = new ILogger[] { new ConsoleLogger(LoggerVerbosity.Normal) },
                MaxNodeCount = 1,
                EnableNodeReuse = false
            };
            var request = new BuildRequestData(project, properties, null, targets.Length > 0 ? targets : new[] { "Build" }, null);
            return BuildManager.DefaultBuildManager.Build(parameters, request).OverallResult == BuildResultCode.Success;
        }
    }
}

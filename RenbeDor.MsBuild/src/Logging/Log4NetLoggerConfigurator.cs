/*
 * Configures log4net from the logging.config file beside this assembly, after storing the process
 * id in log4net's global context.
 */
using System;
using System.Diagnostics;
using System.Linq;
using log4net;
using log4net.Config;

namespace RenbeDor.MsBuild.Logging
{
    internal static class Log4NetLoggerConfigurator
    {
        public static void ConfigureLogging()
        {
            // Single throws unless exactly one file there is named logging.config.
            var loggingConfigFile =
                AssemblyDirectoryProvider.GetAssemblyDirectory()
                    .EnumerateFiles()
                    .Single(x => x.Name == "logging.config");
            // The id is padded to six digits, so pid 4321 becomes 004321.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id.ToString("D6");
            // Set up with a watch, so later edits to the file are picked up.
            XmlConfigurator.ConfigureAndWatch(loggingConfigFile);
        }
    }
}

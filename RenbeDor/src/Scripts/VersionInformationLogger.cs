/*
 * Logs the project's baseline, last and next semantic versions at low importance, showing
 * "(unspecified)" for any version that is missing.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using RenbeDor.Entities;

namespace RenbeDor.Scripts
{
    public static class VersionInformationLogger
    {
        public static void WriteVersionInformation(IDatabaseProject databaseProject, TaskLoggingHelper logger)
        {
            logger.LogMessageFromText("SEMVER INFO", MessageImportance.Low);
            // The baseline is printed only when the initial-baseline setting is on; otherwise it
            // is treated as missing.
            logger.LogMessageFromText(string.Format("# Baseline version:       {0}", _versionToOutput(databaseProject.Settings.SemverInitialBaseline ? databaseProject.BaselineVersion : null)), MessageImportance.Low);
            logger.LogMessageFromText(string.Format("# Last migration version: {0}", _versionToOutput(databaseProject.LastMigrationVersion)), MessageImportance.Low);
            // The trailing line break leaves a blank line after the block.
            logger.LogMessageFromText(string.Format("# Next migration version: {0}\r\n", _versionToOutput(databaseProject.NextMigrationVersion)), MessageImportance.Low);
        }

        private static string _versionToOutput(SemVersion version)
        {
            if (version == null) return "(unspecified)";
            return version.ToString();
        }
    }
}

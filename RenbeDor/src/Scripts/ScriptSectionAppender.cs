/*
 * Writes the fixed sections of a deployment script to a stream: region headers, pre- and
 * post-deployment script blocks, a preamble with target and version details, and a closing footer.
 * The pre- and post-deployment blocks come from the project's configured subfolders and are
 * combined into labelled text before being written. Each method writes straight to the given
 * writer, so the caller's order of calls sets the order of sections in the output.
 */
using System.IO;
using RenbeDor.TransactSql;
using RenbeDor.Migrations;
using Microsoft.Build.Utilities;
using RenbeDor.Properties;

namespace RenbeDor.Scripts
{
    public static class ScriptSectionAppender
    {
        public static void WriteIncrementalMigrationHeader(StreamWriter tw)
        {
            // The label goes through PadBoth at the fixed label width and is inserted into the
            // shared region-comment template.
            tw.WriteLine(Resources.SqlRegionComment, TSqlStringHelpers.PadBoth("INCREMENTAL MIGRATIONS", Reports.MigrationConstants.SCRIPT_COMMENT_LABEL_WIDTH));
        }

        public static void WriteFooter(StreamWriter tw)
        {
            tw.WriteLine();
            tw.WriteLine();
            tw.WriteLine();
            tw.WriteLine();
            tw.WriteLine("SET NOEXEC OFF; -- Resume statement execution if an error occurred within the script pre-amble");
        }

        public static void WritePostDeploymentScripts(IDatabaseProject databaseProject, TaskLoggingHelper logger, StreamWriter tw, bool canChangeDatabase)
        {
            tw.WriteLine(Resources.SqlRegionComment, TSqlStringHelpers.PadBoth("POST-DEPLOYMENT SCRIPTS", Reports.MigrationConstants.SCRIPT_COMMENT_LABEL_WIDTH));
            tw.WriteLine();

            var scripts = MigrationScriptFileHelpers.GetScriptsFromProjectSubfolder(databaseProject.Settings.GetPostDeploymentSubFolder(databaseProject.ProjectRootFolder).FullName);
            // Post-deployment scripts pass the caller's canChangeDatabase value through, while
            // pre-deployment scripts always pass false.
            var postDeploymentScripts = MigrationScriptCombiner.CombineRawScripts(scripts, databaseProject.ProjectRootFolder, "Post-Deployment Script", logger, Reports.MigrationConstants.SCRIPT_COMMENT_TOTAL_WIDTH, databaseProject.SqlDSP, canChangeDatabase, databaseProject.Settings.BuildOptionLogDeploymentScriptsWithHighPriority);

            tw.WriteLine(postDeploymentScripts);
        }

        public static void WritePreDeployScripts(IDatabaseProject databaseProject, TaskLoggingHelper logger, StreamWriter tw)
        {
            tw.WriteLine(Resources.SqlRegionComment, TSqlStringHelpers.PadBoth("PRE-DEPLOYMENT SCRIPTS", Reports.MigrationConstants.SCRIPT_COMMENT_LABEL_WIDTH));

            var scripts = MigrationScriptFileHelpers.GetScriptsFromProjectSubfolder(databaseProject.Settings.GetPreDeploymentSubFolder(databaseProject.ProjectRootFolder).FullName);
            var preDeploymentScripts = MigrationScriptCombiner.CombineRawScripts(scripts, databaseProject.ProjectRootFolder, "Pre-Deployment Script", logger, Reports.MigrationConstants.SCRIPT_COMMENT_TOTAL_WIDTH, databaseProject.SqlDSP, false, databaseProject.Settings.BuildOptionLogDeploymentScriptsWithHighPriority);

            tw.WriteLine(preDeploymentScripts);
        }

        public static void WriteScriptPreamble(IDatabaseProject databaseProject, int baselineMigrationCount, string setVarStatements,
                                     string outputMigrationCount, string outputTargetDatabaseName,
                                     string outputTargetServerName, StreamWriter tw)
        {
            // Both version strings stay "(n/a)" when semantic versioning is off for deploy-once
            // migrations.
            string lastMigrationSemVer = "(n/a)", baselineSemVer = "(n/a)";
            if (databaseProject.Settings.DeployOnceUseSemver)
            {
                var lastMigrationVersion = databaseProject.LastMigrationVersion;
                if (lastMigrationVersion != null)
                {
                    lastMigrationSemVer = lastMigrationVersion.ToString();
                }
                // The baseline shows as "(undefined)" when there is no baseline version or the
                // initial-baseline setting is off.
                baselineSemVer = databaseProject.BaselineVersion != null && databaseProject.Settings.SemverInitialBaseline
                                     ? databaseProject.BaselineVersion.ToString()
                                     : "(undefined)";
            }

            if (baselineMigrationCount != 0)
            {
                // For example, an output count of "12" with 3 baseline migrations becomes "12 (3
                // to be baselined)".
                outputMigrationCount += " (" + baselineMigrationCount + " to be baselined)";
            }

            // The arguments fill the preamble template by position, {0} through {9}, so reordering
            // them changes which value lands in which slot.
            tw.WriteLine(Resources.BuildScriptPreamble, outputTargetDatabaseName, outputTargetServerName, System.DateTime.Now, System.Environment.MachineName, VersionNumberProvider.GetProductVersionNumber(), outputMigrationCount, setVarStatements, databaseProject.PackageVersionString, lastMigrationSemVer, baselineSemVer);
        }
    }
}

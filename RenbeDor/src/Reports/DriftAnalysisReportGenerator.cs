/*
 * Runs drift analysis during a build. It first checks that the project has migrations and that the
 * target database exists and was deployed before, then picks a baseline and refreshes the pending
 * changes between project and database. The changes that would revert the database are filtered by
 * the drift options and by pending programmable-object migrations, forced into the selection, and
 * turned into a revert script. A sync script that captures the same changes in the opposite
 * direction is appended to that script's footer inside a block comment. The result is moved to the
 * output path and summarized through the MSBuild logger, and any exception becomes a logged error
 * and a false return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Build.Utilities;
using RenbeDor.Baseline;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.PendingChanges;
using RenbeDor.Properties;
using RenbeDor.ProgressReporting;
using RenbeDor.Services;
using RenbeDor.TransactSql;

namespace RenbeDor.Reports
{
    public static class DriftAnalysisReportGenerator
    {
        /// <summary>
        /// Returns false when the analysis is skipped or throws, and true once it has run, whether
        /// or not drift was found. A true result therefore does not mean the database is in sync.
        /// </summary>
        public static bool PerformDriftAnalysis(DatabaseProject databaseProject, FileInfo outputFile, FileInfo driftReportOutputFile, ReportStyle reportStyle, TaskLoggingHelper Log)
        {
            try
            {
                // One reporter, built from the MSBuild logger, is shared by the refresh, sync and
                // revert calls below.
                var progressReporter = RenbeDor.ProgressReporting.ProgressReporter.CreateFromLogger(Log);

                //Validate scenarios in which drift analysis should NOT be performed:
                if (databaseProject.MigrationCount == 0)
                {
                    // Each guard ends the analysis with false and logs a high-importance message,
                    // not an error, so a skipped analysis still shows in normal build output.
                    Log.LogMessageFromText("Drift analysis will not be performed because the project contains no migrations.", Microsoft.Build.Framework.MessageImportance.High);
                    return false;
                }

                if (!databaseProject.SandboxDatabaseProperties.DoesDatabaseExist())
                {
                    Log.LogMessageFromText("Drift analysis will not be performed because the target database does not exist yet.", Microsoft.Build.Framework.MessageImportance.High);
                    return false;
                }

                // The migration log table is looked up by the schema and table names in the
                // project settings. If the database exists but lacks that table, it is treated as
                // never deployed by this tool.
                if (!(databaseProject.SandboxDatabaseProperties.DoesMigrationTableExist(databaseProject.Settings.MigrationLogSchemaName, databaseProject.Settings.MigrationLogTableName)))
                {
                    Log.LogMessageFromText("Drift analysis will not be performed because the target database has not been deployed with RenbeDor yet.", Microsoft.Build.Framework.MessageImportance.High);
                    return false;
                }

                IEnumerable<Migration> baselineMigrations, unbaselinedMigrations, unappliedMigrations;
                // unappliedMigrations is used below to find DeployChanges migrations that are
                // still pending.
                var baselineSource = BaselineStatusProvider.GetBaselineForTargetDatabase(databaseProject.Migrations, databaseProject, databaseProject.SandboxDatabaseProperties, out baselineMigrations, out unbaselinedMigrations, out unappliedMigrations);

                string scenarioString = String.Empty;
                // Only Tip and LastDeployed let the analysis continue. None, Unknown and any other
                // value return false, so scenarioString is always set once execution gets past the
                // switch.
                switch (baselineSource)
                {
                    case BaselineSource.Tip:
                        scenarioString = "Baseline of target database matches project: all migrations contained within the project will be included in drift analysis.";
                        break;
                    case BaselineSource.LastDeployed:
                        scenarioString = "**Pending migrations found (see above): changes contained in these scripts will be excluded from drift analysis.";
                        break;
                    case BaselineSource.None:
                    case BaselineSource.Unknown:
                    default:
                        Log.LogMessageFromText("Drift analysis will not be performed because the target baseline is pending deployment.", Microsoft.Build.Framework.MessageImportance.High);
                        return false;
                }

                Log.LogMessageFromText("Starting Drift Analysis...  (because SkipDriftAnalysis=False)", Microsoft.Build.Framework.MessageImportance.High);
                Log.LogMessageFromText("    Baseline source to be used: " + baselineSource, Microsoft.Build.Framework.MessageImportance.High);
                Log.LogMessageFromText("    " + scenarioString, Microsoft.Build.Framework.MessageImportance.High);

                //START: Check for pending changes.
                var pendingChanges = RefreshService.Refresh(databaseProject, progressReporter, new NullProgress<double>(), false, Log);

                
                #region Additionally exclude non-controlled objects if DriftOption...=False

                // A null refresh result ends the analysis with false. An empty list carries on and
                // reaches the no-drift message at the end.
                if (pendingChanges == null) return false;
                Log.LogMessageFromText("", Microsoft.Build.Framework.MessageImportance.High);

                // Selects sandbox-sourced changes whose revert would delete an object from the
                // database. These are excluded below unless DriftOptionDropMissingObjects is set.
                var additionalChangesToExclude = pendingChanges.Where(x => x.RevertAction == ChangeAction.DeleteFromDatabase && x.Source == ChangeTarget.Sandbox);

                // This is a lazily evaluated sequence, not a predicate: every sandbox-sourced
                // change that has some revert action. The Except calls below stack onto the query,
                // and each later Count or foreach re-runs the whole chain over pendingChanges.
                var driftCorrectionPredicate = pendingChanges.Where(x => x.RevertAction != ChangeAction.None && x.Source == ChangeTarget.Sandbox);

                //START: Check for programmable objects deployed outside of RenbeDor
                var pendingProgrammableObjectMigrations = unappliedMigrations.Where(migr => migr.MigrationType == MigrationType.DeployChanges);
                // While DeployChanges migrations are still unapplied, changes to objects under
                // DeployChanges control are held back until those migrations are deployed, as the
                // warning tells the user.
                if (pendingProgrammableObjectMigrations.Count() != 0)
                {
                    // ToList fixes the set once, so the Except and both counts in the warning work
                    // on the same objects rather than re-running the filter.
                    var programmableObjectsExcludedFromSync = driftCorrectionPredicate.Where(change => change.IsObjectUnderDeployChangesControl).ToList();
                    driftCorrectionPredicate = driftCorrectionPredicate.Except(programmableObjectsExcludedFromSync);

                    if (programmableObjectsExcludedFromSync.Count != 0)
                        Log.LogWarning(
                            string.Format("{0} object(s) were excluded from Drift Correction because 'Offline Programmable Object Editing' is enabled and there are {1} programmable objects pending. Please re-run drift correction after the migrations have been deployed.", programmableObjectsExcludedFromSync.Count, pendingProgrammableObjectMigrations.Count()));
                }
                //END

                if (!databaseProject.Settings.DriftOptionDropMissingObjects && additionalChangesToExclude.Any())
                {
                    driftCorrectionPredicate = driftCorrectionPredicate.Except(additionalChangesToExclude);

                    var additionalChangesSB = new StringBuilder();
                    foreach (PendingChange change in additionalChangesToExclude)
                    {
                        change.Selected = false;
                        // Each entry starts with ", " so the loop needs no separator logic.
                        // Substring(1) below strips only the first comma: two changes give ", A,
                        // B", which becomes " A, B" with a leading space.
                        additionalChangesSB.Append(string.Format(", {0} {1}: {2}", PendingChange.DbAction(change.RevertAction), change.ObjectType, change.QualifiedObjectName));
                    }

                    Log.LogMessageFromText(
                        string.Format("\r\n        **The following {0} non-source controlled objects will be excluded from drift correction because DriftOptionDropMissingObjects=False: \r\n            {1}"
                        , additionalChangesToExclude.Count()
                        , additionalChangesSB.ToString().Substring(1))
                        , Microsoft.Build.Framework.MessageImportance.High);
                }
                #endregion

                // Count() re-runs the filter chain. Zero means nothing is left to correct, and
                // control goes to the no-drift message.
                if (driftCorrectionPredicate.Count() != 0)
                {
                    string driftReportMessage;
                    var pendingChangesStringsSB = new StringBuilder();
                    Migration scriptToSave;

                    // The summary is built from the same filtered sequence that is force-selected
                    // next, so the logged list matches what the scripts contain.
                    foreach (PendingChange change in driftCorrectionPredicate)
                    {
                        pendingChangesStringsSB.Append(string.Format("\r\n        {0} {1}: {2}", PendingChange.DbAction(change.RevertAction), change.ObjectType, change.QualifiedObjectName));
                    }

                    //Prepare to generate a re-sync script
                    foreach (PendingChange change in driftCorrectionPredicate)
                    {
                        // Every remaining drift change is forced into the selection before the
                        // sync and revert services run.
                        change.ForceSelect(true);
                    }

                    // Existence checks are switched on only for the sync and restored in the
                    // finally block, so the project's own setting survives even if Synchronize
                    // throws.
                    bool prevSyncOptionIncludeExistenceChecksVal = databaseProject.Settings.SyncOptionIncludeExistenceChecks;
                    try
                    {
                        databaseProject.Settings.SyncOptionIncludeExistenceChecks = true;
                        //Create a new script that represents pending changes from source control (including additional non-controlled objects if SyncExcludeNonSourceControlledObjects=False), the sync service makes drift analysis relatively change-tolerant
                        IList<FileInfo> newScripts;
                        IList<FileInfo> modifiedScripts;
                        // scriptToSave is the project-direction migration produced here; its SQL
                        // is later pasted into the revert script's footer.
                        DatabaseProjectSyncService.Synchronize(databaseProject, true, false, new NullProgress<double>(), progressReporter, out scriptToSave, out newScripts, out modifiedScripts);
                    }
                    finally
                    {
                        databaseProject.Settings.SyncOptionIncludeExistenceChecks = prevSyncOptionIncludeExistenceChecksVal;
                    }

                    // Only the first file returned by Revert is used as the re-sync script, and
                    // pendingChangesForRevert feeds the data-loss check below. If Revert returns
                    // no files, First() throws and the outer catch reports it.
                    FileInfo revertScript = RevertService.Revert(databaseProject, true, progressReporter, out _, out var pendingChangesForRevert, false, driftReportOutputFile, reportStyle).First();

                    //Delete the output file if it exists
                    if (outputFile.Exists) outputFile.Delete();

                    //Manually append the incremental migration script to the footer of the re-sync script
                    using (var stream = File.AppendText(revertScript.FullName))
                    {
                        // GO closes the revert script's last batch so the appended footer starts
                        // cleanly.
                        stream.WriteLine("GO");

                        #region "MigrationScriptFooter.tt" markup as string

                        stream.WriteLine("");
                        stream.WriteLine("");
                        stream.WriteLine("");
                        stream.WriteLine("");
                        stream.WriteLine("");
                        stream.WriteLine("");
                        stream.WriteLine("--======================================================================================================================");
                        stream.WriteLine("");
                        // The section label is padded to SCRIPT_COMMENT_LABEL_WIDTH and placed
                        // into the SQL region comment resource, then trimmed.
                        stream.WriteLine(string.Format(Resources.SqlRegionComment, TSqlStringHelpers.PadBoth("NEW INCREMENTAL MIGRATION", MigrationConstants.SCRIPT_COMMENT_LABEL_WIDTH)).Trim());

                        stream.WriteLine("-- DESCRIPTION: The following code performs the opposite of the above statements: it preserves the changes\r\n--              made to the target database instead of reverting them."
                            , scriptToSave.MigrationFile.Name);

                        stream.WriteLine("-- HOW TO USE:  Paste the following into a new migration to import changes."
                            , scriptToSave.MigrationFile.Name);

                        // The migration SQL sits inside a block comment, so running the re-sync
                        // script never executes it; it is only there to be copied into a new
                        // migration.
                        stream.WriteLine("/*");
                        stream.WriteLine(scriptToSave.GetSqlString());
                        stream.WriteLine("*/");
                        #endregion
                    }

                    // The earlier delete of outputFile is what lets this move succeed, because
                    // FileInfo.MoveTo throws when the destination already exists.
                    revertScript.MoveTo(outputFile.FullName);

                    // The header is inserted at position 0 so it comes before the per-change lines
                    // added earlier, and the import hint follows them.
                    pendingChangesStringsSB.Insert(0, string.Format("    \"{0}\" has been generated to synchronize the target database from source control (Project -> Database), and contains changes to the following schema object(s):", revertScript.Name));
                    pendingChangesStringsSB.Append(string.Format("\r\n    If you would like to import the objects into source control instead (Database -> Project), see the NEW INCREMENTAL MIGRATION SCRIPT section in the footer of \"{0}\".\r\n", revertScript.Name));
                    pendingChangesStringsSB.Append("\r\n\r\n");

                    driftReportMessage = pendingChangesStringsSB.ToString();

                    Log.LogMessageFromText(driftReportMessage, Microsoft.Build.Framework.MessageImportance.Normal);
                    // The reminder is shown only when the script will not run automatically on
                    // build.
                    if (!databaseProject.Settings.DBReSyncOnBuild) Log.LogMessageFromText("**The drift-correction script has not yet been deployed. Specify DBReSyncOnBuild=True if you would like to execute this script upon successful build. Alternately, if you'd like to execute the script in a separate build step, call the ReSync target instead.\r\n", Microsoft.Build.Framework.MessageImportance.High);

                    #region Drift analysis message
                    //START: Drift analysis preview:
                    var j = pendingChangesForRevert.Where(x => x.MayCauseDataLoss && x.Selected);
                    // Only changes that are both selected and flagged MayCauseDataLoss count here.
                    // Their names are joined as ", X, Y", and TrimStart(',') below drops just the
                    // first comma.
                    if (j.Any())
                    {
                        var tableObjects = new StringBuilder();
                        foreach (var v in j)
                        {
                            tableObjects.Append(string.Format(", {0}", v.QualifiedObjectName));
                        }

                        var driftAnalysisMessage = $"Changes have been detected that could result in data loss for the following table object(s): {tableObjects.ToString().TrimStart(',')}.";
                        // The script path is made relative to the project file's directory so the
                        // error text points to it briefly.
                        var scriptRelativeToProject = revertScript.GetSubPath(new System.IO.FileInfo(databaseProject.Settings.MSBuildProjectFullPath).Directory);

                        // With DriftOptionBlockDataLoss set, an MSBuild error is logged against
                        // the project file; otherwise only a warning is logged. In both cases the
                        // method still returns true, so callers cannot tell blocked data loss from
                        // the return value alone.
                        if (databaseProject.Settings.DriftOptionBlockDataLoss)
                        {
                            Log.LogError("", "", "", databaseProject.Settings.MSBuildProjectFullPath, 0, 0, 0, 0, "Drift analysis: These changes will NOT be applied because DriftOptionBlockDataLoss=True (see '" + scriptRelativeToProject + "' for details). " + driftAnalysisMessage, null);
                        }
                        else
                        {
                            Log.LogWarning("", "", "", databaseProject.Settings.MSBuildProjectFullPath, 0, 0, 0, 0, "Drift analysis: Execution of the re-sync script will be allowed because DriftOptionBlockDataLoss=False. " + driftAnalysisMessage, null);
                        }
                    }
                    #endregion

                    //############ END LOGGING: DRIFT ANALYSIS
                }
                else
                {
                    // Reached when refresh succeeded but no change survived the filters.
                    Log.LogMessageFromText("        No schema drift detected (the target database is in-sync with the project migration scripts).", Microsoft.Build.Framework.MessageImportance.High);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one from the services or file operations above, becomes
                // a logged error and a false return. Only e.Message is logged, not the stack
                // trace.
                Log.LogError("An error occurred while attempting to perform drift analysis on your project: " + e.Message);
                return false;
            }
        }
    }
}

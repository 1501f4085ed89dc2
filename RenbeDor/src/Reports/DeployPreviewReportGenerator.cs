/*
 * Decides whether a deploy preview can be produced for a database project and, when it can,
 * produces it. Guard checks on migrations, the sandbox database and its migration log table return
 * false early, and the baseline status then picks a path. On the deploying path a shadow database
 * is deployed and snapshotted, and a refresh against that snapshot yields pending sandbox changes.
 * Those changes drive the HTML report and a summary from OctopusReportGenerator, which goes either
 * into the NuSpec description or a summary file. True is returned only when that path completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using Microsoft.Build.Utilities;
using RenbeDor.Baseline;
using RenbeDor.Entities;
using RenbeDor.PendingChanges;
using RenbeDor.ProgressReporting;
using RenbeDor.Services;
using RenbeDor.SqlCompare;
using System.Linq;

namespace RenbeDor.Reports
{
    public static class DeployPreviewReportGenerator
    {
        public static bool GenerateDeployPreview(IDatabaseProject databaseProject, FileInfo octopusNuSpecFile,
            FileInfo reportOutputFile, FileInfo deploySummaryOutputFile, string scriptFile, ReportStyle reportStyle, TaskLoggingHelper Log)
        {
            // Declared outside the try so the finally block can delete the snapshot whether the
            // method returns or throws.
            FileInfo shadowSnapshotFile = null;
            try
            {
                var progressReporter = ProgressReporter.CreateFromLogger(Log);

                // Each of the three guards logs at low importance and returns false, so a missing
                // prerequisite skips the preview instead of raising an error.
                if (databaseProject.MigrationCount == 0)
                {
                    Log.LogMessageFromText("Database diff report cannot be generated because the project contains no migrations.", Microsoft.Build.Framework.MessageImportance.Low);
                    return false;
                }

                if (!databaseProject.SandboxDatabaseProperties.DoesDatabaseExist())
                {
                    Log.LogMessageFromText("Database diff report cannot be generated because the target database does not exist yet.", Microsoft.Build.Framework.MessageImportance.Low);

                    return false;
                }

                if (!databaseProject.SandboxDatabaseProperties.DoesMigrationTableExist(databaseProject.Settings.MigrationLogSchemaName, databaseProject.Settings.MigrationLogTableName))
                {
                    Log.LogMessageFromText("Database diff report cannot be generated because the target database has not been deployed with RenbeDor yet.", Microsoft.Build.Framework.MessageImportance.Low);

                    return false;
                }
                // Escaped with SecurityElement.Escape because both strings are inserted into
                // markup later, such as the NuSpec note built below.
                var databaseDescription = SecurityElement.Escape(DatabaseStringHelpers.FormatDbServerAndName(databaseProject.SandboxDatabaseProperties));

                var currentDateStr =
                    SecurityElement.Escape(string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));

                IEnumerable<Migration> migrationsBeforeBaseline;
                IEnumerable<Migration> inScopeMigrations;
                IEnumerable<Migration> migrationsAfterBaseline;
                // Splits the project's migrations around the baseline found for the sandbox
                // database; inScopeMigrations is what decides between the Tip and LastDeployed
                // paths below.
                var baselineSource = BaselineStatusProvider.GetBaselineForTargetDatabase(databaseProject.Migrations,
                    databaseProject, databaseProject.SandboxDatabaseProperties, out migrationsBeforeBaseline, out migrationsAfterBaseline, out inScopeMigrations);

                switch (baselineSource)
                {

                    case BaselineSource.Tip:
                        // If the database deployed to the Sandbox was against a different baseline to this DB there should be some pending 
                        // migrations and they will be in inScopeMigrations.
                        // If the database was deployed against the same baseline, and no new migrations added there should be nothing in inScopeMigrations
                        // If the database was deployed against the same baseline, but new migrations were then added, we should see these in inScopeMigrations - but both DBs deployed!
                        if (inScopeMigrations.Count() != 0)
                        {
                            // A Tip baseline with pending migrations is handled exactly like
                            // LastDeployed.
                            goto case BaselineSource.LastDeployed;
                        }
                        // With nothing pending, the NuSpec, if given, still gets a note that this
                        // target is up to date, but no report is generated and false is returned.
                        if (octopusNuSpecFile != null)
                        {
                            var sb = new StringBuilder(string.Format("<br/><small>No migrations pending deployment to **{0}** ({1}), however other target environments could still have migrations to deploy.</small>", databaseDescription, currentDateStr));
                            ReleaseNotesAppender.AppendToNuSpecDescription(octopusNuSpecFile, sb);
                        }
                        Log.LogMessageFromText("Nothing to preview because the target database is up-to-date (there are no migrations pending deployment).",
                                               Microsoft.Build.Framework.MessageImportance.Low);
                        return false;

                    case BaselineSource.LastDeployed:
                        var migrationSupportingInfo = "";

                        Log.LogMessageFromText("Generating Deploy Preview Report...  (because SkipDeployPreview=False)",
                            Microsoft.Build.Framework.MessageImportance.Low);
                        Log.LogMessageFromText("    Baseline source to be used: " + baselineSource, 
                            Microsoft.Build.Framework.MessageImportance.Low);
                        Log.LogMessageFromText("    " + migrationSupportingInfo, 
                            Microsoft.Build.Framework.MessageImportance.Low);

                        // Order matters: the shadow database is deployed first, then snapshotted,
                        // and the refresh compares against that snapshot file.
                        ShadowDeploymentService.DeployShadowDatabase(databaseProject, progressReporter, Log);
                        shadowSnapshotFile = CompareSnapshotGenerator.GenerateSnapshotFromDatabase(databaseProject);

                        var sandboxChanges = RefreshService.Refresh(databaseProject, progressReporter,
                            new NullProgress<double>(), false, Log, "", shadowSnapshotFile);
                        // A null refresh result stops the preview with false; the finally block
                        // still removes the snapshot.
                        if (sandboxChanges == null)
                            return false;
                        Log.LogMessageFromText("", Microsoft.Build.Framework.MessageImportance.Low);
                        // The query is lazy, so each Count, each foreach and the later
                        // GenerateOctopusReport call re-run this filter over sandboxChanges; it
                        // keeps only changes with a real action whose source is the sandbox.
                        var sandboxRefreshPendingChanges = sandboxChanges.Where(x => x.Action != ChangeAction.None && x.Source == ChangeTarget.Sandbox);
                        if (sandboxRefreshPendingChanges.Count() != 0)
                        {
                            var filesAffected = new StringBuilder();
                            filesAffected.Append(string.Format("    A report has been generated '{0}' containing a list of objects that will be affected during the deployment of the pending migrations:", reportOutputFile.Name));
                            foreach (var pendingChange in sandboxRefreshPendingChanges)
                            {
                                filesAffected.Append(string.Format("\r\n        {0} {1}: {2}", PendingChange.DbAction(pendingChange.Action), pendingChange.ObjectType,
                                    pendingChange.QualifiedObjectName));
                            }
                            filesAffected.Append("\r\n\r\n"); //just formatting for the output
                            Log.LogMessageFromText(filesAffected.ToString(), Microsoft.Build.Framework.MessageImportance.Normal);
                            // Marks each listed change as selected; the HTML generator writes only
                            // differences whose Selected flag is set.
                            foreach (var pendingChange in sandboxRefreshPendingChanges)
                                pendingChange.ForceSelect(true);

                            // Compares the sandbox with the shadow database using the default
                            // options; this report is written only when at least one pending
                            // change exists.
                            DeployPreviewHtmlReportGenerator.CreateHtmlReport(reportOutputFile, databaseProject.SandboxVsShadow, Comparison.Facade.ComparisonOptions.Default, reportStyle, scriptFile);
                        }
                        else
                            Log.LogMessageFromText("        No changes found. It is possible that the pending migration scripts do not make any schema object changes.", Microsoft.Build.Framework.MessageImportance.Low);

                        // The summary is generated even when no changes were found, so the NuSpec
                        // or summary file is updated whenever this path completes.
                        var reportDescriptionSb = OctopusReportGenerator.GenerateOctopusReport(sandboxRefreshPendingChanges, new FileInfo(databaseProject.Settings.MSBuildProjectFullPath), inScopeMigrations, databaseDescription, currentDateStr, reportOutputFile.Name);
                        if (octopusNuSpecFile != null)
                        {
                            ReleaseNotesAppender.AppendToNuSpecDescription(octopusNuSpecFile, reportDescriptionSb);
                        }
                        else
                        {
                            // Without a NuSpec file the summary goes to deploySummaryOutputFile,
                            // replacing any earlier content.
                            File.WriteAllText(deploySummaryOutputFile.FullName, reportDescriptionSb.ToString());
                        }

                        return true;

                    // Any unrecognised baseline source is treated like None and Unknown.
                    default:
                    case BaselineSource.None:
                    case BaselineSource.Unknown:
                        Log.LogMessageFromText("The deployment cannot be previewed because the target baseline is pending deployment.",
                                               Microsoft.Build.Framework.MessageImportance.Low);
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from shadow deployment or refresh, is logged as an
                // error and reported as false instead of being rethrown.
                Log.LogError("An error occurred while attempting to generate a deployment preview report: " + ex.Message);
                return false;
            }
            finally
            {
                if (shadowSnapshotFile != null && shadowSnapshotFile.Exists)
                    shadowSnapshotFile.Delete();
            }
        }
    }
}

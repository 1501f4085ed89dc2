/*
 * Reverts the Sandbox changes the user selected in the pending change list. It compares Shadow to
 * Sandbox in the reverse direction of Refresh and keeps only the differences that match selected
 * pending changes. Those are written into a temporary ad-hoc migration, which is reloaded and
 * turned into a patch script. The script is then executed against the Sandbox, or handed back when
 * only a script is requested. It depends on state left by a prior RefreshService.Refresh:
 * BaselineMigrations, PendingChangesIncluded with their selections, DidDataCompare,
 * SandboxVsShadow and the static SandboxVsShadowData. It may end by running Refresh again.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using RenbeDor.Baseline;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Events;
using RenbeDor.Migrations;
using RenbeDor.PendingChanges;
using RenbeDor.ProgressReporting;
using RenbeDor.Reports;
using RenbeDor.SqlCompare;

namespace RenbeDor.Services
{
    public static class RevertService
    {
        /// <summary>
        /// reparsedMigration stays null when no Sandbox change is selected. With generateScriptOnly
        /// set, the method returns early with the temporary script file, which the caller then
        /// owns, and the post-refresh is skipped.
        /// </summary>
        public static IEnumerable<FileInfo> Revert(IDatabaseProject databaseProject, bool generateScriptOnly, ProgressReporter progressHandler, out Migration reparsedMigration, out IList<PendingChanges.PendingChange> revertPendingChanges, bool doPostRefresh = true, FileInfo reportOutputFile = null, ReportStyle reportStyle = ReportStyle.Interactive, string sourceDatabaseName = "")
        {
            progressHandler.Reset();
            progressHandler.CurrentStage = ProgressStage.PreSyncCheck;
            progressHandler.CurrentStatus = "Validating project consistency...";
            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, null, null, false);
            // BaselineMigrations is set by Refresh. Any deploy type other than None means the
            // migrations no longer match what the current pending list was built from.
            var shadowDeployType = ShadowDeployTypeProvider.GetDeployTypeForShadow(databaseProject, databaseProject.BaselineMigrations);
            if (shadowDeployType != DeployType.None)
            {
                //we are out of date!
                throw new Exception("One or more migrations have changed. Please refresh the list of pending changes and re-attempt synchronization.");                
            }

            revertPendingChanges = new List<PendingChanges.PendingChange>();
            IEnumerable<FileInfo> deletedFiles = new List<FileInfo>();
            IEnumerable<FileInfo> modifiedFiles = new List<FileInfo>();
            reparsedMigration = null;

            // Without a selected Sandbox change, no comparison or script is made and only the
            // optional refresh runs.
            if (databaseProject.AnySandboxChangesSelected)
            {
                // Strategy:
                // Reverse the migration by generating schema comparison from shadow to where it needs to be the shadow database (i.e. the database effected by the migrations)
                // this will be a schema comparison in the opposite direction as the migration
                using (var inverseMigration = MigrationFactory.CreateNewMigrationFromProject(databaseProject, MigrationType.AdHoc))
                {
                    IComparisonOptions options = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);

                    // view in the opposite order
                    var connProps = Connections.ConnectionPropertiesFactory.CreateConnectionProperties(databaseProject.SandboxDatabaseProperties, sourceDatabaseName);
                    // The Shadow connection takes no database name override. sourceDatabaseName
                    // only redirects the Sandbox side.
                    var connProps2 = Connections.ConnectionPropertiesFactory.CreateConnectionProperties(databaseProject.ShadowDatabaseProperties);

                    using (var shadowDB = ComparisonFactory.CreateDatabase())
                    using (var sandboxDB = ComparisonFactory.CreateDatabase())
                    {

                        var progressReporterWrapper = new ProgressReporterWrapper(progressHandler);

                        Console.WriteLine("Registering database " + connProps2.DatabaseName);
                        shadowDB.Status += progressReporterWrapper.StatusCallback;
                        shadowDB.RegisterForSchemaComparison(connProps2, options);

                        Console.WriteLine("Registering database " + connProps.DatabaseName);
                        sandboxDB.Status += progressReporterWrapper.StatusCallback;
                        sandboxDB.RegisterForSchemaComparison(connProps, options);

                        // Get schema comparison changes...
                        IDatabaseDifferences sandboxVsShadow = shadowDB.CompareWith(sandboxDB, options);
                        if (sandboxVsShadow.Any())
                        {
                            // Everything is deselected first so that only differences matching the
                            // user's selection end up in the script.
                            foreach (var difference in sandboxVsShadow)
                            {
                                difference.Selected = false;
                            }

                            // check if the pending changes we have selected in the grid are present, and further mark them as selected
                            foreach (var pendingChangesIncluded in databaseProject.PendingChangesIncluded.Where(pendingChange => pendingChange.Selected && pendingChange.ObjectType != "Data"))
                            {
                                // Matching tries the schema-qualified name first and falls back to
                                // the plain object name. Data entries are excluded by the filter
                                // above.
                                var diff = sandboxVsShadow.FindMatchingObject(pendingChangesIncluded.ObjectType, pendingChangesIncluded.SqlQualifiedObjectName)
                                    ?? sandboxVsShadow.FindMatchingObject(pendingChangesIncluded.ObjectType, pendingChangesIncluded.ObjectName);
                                if (diff != null)
                                    diff.Selected = true;
                            }
                        }

                        // Get data comparison changes...
                        var tableMappings = ComparisonFactory.CreateTableMappings();
                        tableMappings.Options = CompareOptionsProvider.ConfigureDataCompare(databaseProject.Settings);
                        tableMappings.CreateMappings(shadowDB.Tables, sandboxDB.Tables);
                        var sandboxVsShadowData = ComparisonFactory.CreateDataComparison();
                        sandboxVsShadowData.Options = tableMappings.Options;
                        // Short-circuits: CompareData runs only when the last refresh compared
                        // data and at least one selected pending change is of type Data.
                        bool didDataCompare = databaseProject.DidDataCompare &&
                                              databaseProject.PendingChangesIncluded.Any(x => x.Selected && x.ObjectType == "Data") &&
                                              DataSyncComparisonHelpers.CompareData(sandboxVsShadowData, shadowDB, sandboxDB,
                                                  tableMappings, progressReporterWrapper, databaseProject.Settings);

                        IComparison sandboxVsShadowComparison = ComparisonFactory.CreateComparison();
                        sandboxVsShadowComparison.BuildFromDifferences(sandboxVsShadow, options, true);

                        // Results go into the local revertPendingChanges list, not the project's
                        // PendingChanges, and no rule violations are passed.
                        PendingChangeListAppender.PopulatePendingChangeList(
                            options, 
                            revertPendingChanges, 
                            sandboxVsShadowComparison, 
                            sandboxVsShadow, 
                            ChangeTarget.Sandbox, 
                            databaseProject.Settings.MigrationLogSchemaName, 
                            databaseProject.Settings.MigrationLogTableName, 
                            databaseProject.Settings.MigrationLogViewName,
                            databaseProject.Settings.ExcludedObjectsFromSyncRef, 
                            databaseProject.Settings.ExcludedObjectsFromImportRegex, 
                            databaseProject.Settings.DeployChangesForProgrammableObjects,
                            databaseProject.Settings.DeployChangesImportObjectTypes,
                            null);
                        if (didDataCompare)
                        {
                            PendingDataChangesAppender.PopulatePendingDataList(revertPendingChanges, sandboxVsShadowData, ChangeTarget.Sandbox, ChangeTarget.Project, databaseProject.Settings.ExcludedObjectsFromSyncRef, null, databaseProject.PendingChanges);
                        }

                        // Auto-select those Pending Changes that match the changes in the migration file
                        PendingChangesSelectionHelpers.SetSelectedPendingChanges(databaseProject.PendingChangesIncluded, revertPendingChanges);

                        // Both checks read state from the last Refresh: the project's stored
                        // difference set and the static data comparison. The local comparison
                        // above is not used for them.
                        var anySelectedSchemaChanges = databaseProject.SandboxVsShadow.Any(diff => diff.Selected);
                        var anySelectedDataChanges = didDataCompare && (DatabaseProject.SandboxVsShadowData != null) && DatabaseProject.SandboxVsShadowData.TableDifferences.Any(x => x.NeedsSynchronization);

                        if (anySelectedSchemaChanges)
                        {
                            CompareMessageLogger.LogCompareMessages(sandboxVsShadowComparison);
                            // The schema script is written to the migration file only when some
                            // schema difference is selected.
                            sandboxVsShadowComparison.ExecutionBlock.SaveToFile(inverseMigration.MigrationFile.FullName);
                        }
                       
                        // load the newly generated migration back into the project migration so to be accessible later...
                        MigrationLoader.AddMetaData(inverseMigration, databaseProject.SqlDSP, true);

                        if (anySelectedDataChanges)
                        {
                            // The data sync writes into the same migration file and is told
                            // whether a schema script is already there.
                            DataSyncService.PerformDataSync(sandboxVsShadowData, databaseProject.SqlDSP, inverseMigration.MigrationFile, anySelectedSchemaChanges, null);
                        }

                        var intermediateOutputFiles = databaseProject.GetIntermediateOutputFiles();
                        var migrationFile = inverseMigration.MigrationFile;
                        var rootFolder = databaseProject.ProjectRootFolder;
                        var failOnError = false;
                        var sanityCheckName = false;
                        var deployOnceUseSemver = databaseProject.Settings.DeployOnceUseSemver;

                        // The migration is reloaded from the file just written, so it carries the
                        // schema and any data script. failOnError and sanityCheckName are both
                        // false.
                        reparsedMigration = MigrationFactory.CreateAndLoadMigration(migrationFile, rootFolder,
                            failOnError, sanityCheckName, null, databaseProject.SqlDSP, 
                            deployOnceUseSemver, MigrationType.AdHoc, intermediateOutputFiles);


                        // GetTempFileName creates the file on disk, so every exit path below
                        // either deletes it or returns it.
                        var tempScriptOutFile = new FileInfo(Path.GetTempFileName());

                        var doRollbackMigrationList = new List<Migration>() {reparsedMigration};

                        List<Migration> unappliedMigrations;
                        try
                        {
                            DeployType deployType;
                            // Unapplied and baseline lists are worked out against the Sandbox,
                            // using only the single reloaded inverse migration.
                            unappliedMigrations =
                                UnappliedMigrationProvider.GetUnappliedMigrations(doRollbackMigrationList,
                                    databaseProject.SandboxDatabaseProperties, databaseProject, null, out deployType)
                                    .ToList();
                            IList<Migration> baselineMigrations = BaselineMigrationProvider.GetBaselineMigrationList(
                                doRollbackMigrationList, databaseProject,
                                deployType, databaseProject.SandboxDatabaseProperties, null
                            );

                            // Build, but don't execute, a script containing all of the outstanding (inverse) migrations
                            GeneratePatchService.GeneratePatchScript(unappliedMigrations, false, databaseProject,
                                baselineMigrations, databaseProject.SandboxDatabaseProperties.DatabaseName,
                                databaseProject.SandboxDatabaseProperties,
                                databaseProject.Settings.BuildTeamCityMessage(), false, true,
                                tempScriptOutFile);
                        }
                        catch (Exception)
                        {
                            // On any failure while building the script, the temporary file is
                            // removed before the exception is rethrown.
                            if (tempScriptOutFile.Exists)
                            {
                                tempScriptOutFile.Delete();
                            }
                            throw;
                        }

                        if (anySelectedSchemaChanges && reportOutputFile != null)
                        {
                            // The report is only made when schema changes exist and an output file
                            // is given. It uses default comparison options rather than the
                            // project's.
                            DeployPreviewHtmlReportGenerator.CreateHtmlReport(reportOutputFile, sandboxVsShadow,
                                ComparisonOptions.Default, reportStyle, tempScriptOutFile.FullName);
                        }

                        // Clean up now that we are done with the migration objects
                        inverseMigration.MigrationFile.Delete();

                        // The early return skips both the Sandbox execution and the post-refresh.
                        if (generateScriptOnly)
                        {
                            return new List<FileInfo> {tempScriptOutFile};
                        }
                        try
                        {
                            // Execute the script against the sandbox database
                            SqlCmdExecutor.ExecuteSqlCmdScriptIfNoErrors(databaseProject, databaseProject.SandboxDatabaseProperties, tempScriptOutFile, "");
                        }
                        finally
                        {
                            // The script is deleted whether execution succeeds or throws.
                            if (tempScriptOutFile.Exists)
                            {
                                tempScriptOutFile.Delete();
                            }
                        }
                    }
                }
            }

            if (deletedFiles.Any() || modifiedFiles.Any())
            {
                var projectFilesArgs = new ProjectFilesChangedEventArgs(new NullProgress<double>(), deletedFiles, modifiedFiles, true, null, databaseProject.Settings);
                databaseProject.RaiseProjectFilesChanged(projectFilesArgs);
            }
            // perform a forced refresh...
            if (doPostRefresh)
            {
                // Data comparison is always requested here, and no sourceDatabaseName is passed
                // on, so the refresh uses the default Sandbox connection.
                RefreshService.Refresh(databaseProject, progressHandler, new NullProgress<double>(), true);
            }
            return deletedFiles;
        }
    }
}

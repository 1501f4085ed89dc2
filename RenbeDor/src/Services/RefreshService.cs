/*
 * Builds the list of pending changes between the Sandbox and Shadow databases. First it reloads
 * migrations, finds the Sandbox baseline and brings the Shadow database up to date. Then it reads
 * both schemas on the calling thread. Up to two helper threads run beside it: one for static data
 * comparison and one for offline schema model sync. The main thread joins each helper only after
 * the schema change list is built, and rethrows any error the helper recorded. Results are written
 * onto the project (PendingChanges, SandboxVsShadow, DidDataCompare) and onto the static
 * DatabaseProject.SandboxVsShadowData, which RevertService later reads back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Build.Utilities;
using RenbeDor.Baseline;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Connections;
using RenbeDor.Dependencies;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.PendingChanges;
using RenbeDor.ProgressReporting;
using RenbeDor.SqlCompare;
using ProgressReporter = RenbeDor.ProgressReporting.ProgressReporter;

namespace RenbeDor.Services
{
    public static class RefreshService
    {
        // number of progress bar steps equal to 100%, used as offset for steps equal to the minimal progress bar size
        private const int ZalrilioProgressBaseline = 100;

        /// <summary>
        /// Returns the project's PendingChangesIncluded after refilling PendingChanges, or null
        /// when a supplied logger has recorded errors once the Shadow deployment is done.
        /// sourceDatabaseName only affects the Sandbox connection. When sourceSnap is given, the
        /// Sandbox schema is loaded from that file instead of the live database, but the data
        /// comparison still uses the live connection.
        /// </summary>
        public static IList<PendingChanges.PendingChange> Refresh(IDatabaseProject databaseProject, ProgressReporter progressHandler, IProgress<double> progress, bool doDataCompare, TaskLoggingHelper logger = null, string sourceDatabaseName = "", FileInfo sourceSnap = null)
        {

            // Both connection property sets are a hard precondition, because every later step
            // connects to one or both databases.
            if (databaseProject.SandboxDatabaseProperties == null || databaseProject.ShadowDatabaseProperties == null)
            {
                throw new Exception("Cannot perform comparison: Sandbox vs Shadow compare requested, however Shadow and/or Sandbox connection properties have not been provided.");
            }
            progressHandler.Reset();
            progressHandler.CurrentStage = ProgressStage.EnsuringShadowDatabaseUpdated;
            progressHandler.CurrentStatus = "Checking migration status...";

            // Migrations are reloaded from the project first, so the baseline check and Shadow
            // deployment below work on the current files.
            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, null, null, false);

            progressHandler.CurrentStatus = "Checking last object modified date...";
            databaseProject.LastObjectModification = databaseProject.SandboxDatabaseProperties.GetLastObjectModifiedDate(databaseProject.Settings.MigrationLogSchemaName, databaseProject.Settings.MigrationLogTableName, databaseProject.Settings.MigrationLogViewName);

            progressHandler.CurrentStatus = "Getting the database high-water mark...";
            IEnumerable<Migration> baselineMigrations;
            IEnumerable<Migration> unbaselinedMigrations;
            IEnumerable<Migration> unappliedMigrations;
            // Of the three out lists, only baselineMigrations is used further: it drives the
            // Shadow deployment and is stored on the project. A result of Unknown is treated as
            // the Sandbox not existing yet.
            var baselineSource = BaselineStatusProvider.GetBaselineForTargetDatabase(databaseProject.Migrations, databaseProject, databaseProject.SandboxDatabaseProperties, out baselineMigrations, out unbaselinedMigrations, out unappliedMigrations);
            if (baselineSource == BaselineSource.Unknown)
            {
                throw new DatabaseDoesNotExistException("Pending changes cannot be viewed because the database doesn't exist yet. Please deploy the project and try again.");
            }


            progressHandler.CurrentStatus = "Checking the Shadow DB...";
            // The Shadow database must be current before comparing, otherwise every migration it
            // lacks would show up as a pending change.
            ShadowDeploymentService.DeployShadowDatabase(databaseProject, progressHandler, logger, baselineMigrations);
            databaseProject.BaselineMigrations = baselineMigrations;

            // HasLoggedErrors also counts errors the logger held before this call, so any earlier
            // error on the same logger ends the refresh here.
            if (logger != null && logger.HasLoggedErrors)
            {
                return null;
            }

            // The list is emptied before the comparison fills it again, so entries from a previous
            // refresh never survive.
            databaseProject.PendingChanges.Clear();

            // Get differences between the Sandbox and Shadow DBs and load into the PendingChanges and PendingData collections
            progressHandler.Max = ZalrilioProgressBaseline + // each comparison stage has max progress ZalrilioProgressBaseline
                                  (doDataCompare ? ZalrilioProgressBaseline : 0)
                                  + ((databaseProject.Settings.SyncToOfflineSchemaModel && baselineSource == BaselineSource.Tip) ? ZalrilioProgressBaseline : 0); 

            // Both schema-reading stages are registered with the same value of 1. StartNextStage
            // is then called once for each, first when the Sandbox catalog is read and then when
            // the Shadow catalog is read.
            var stageProgress = new MultipleStageProgressDecoratorFactory<ProgressStage>(
                progress, 
                new SortedDictionary<ProgressStage, double>
                {
                    {ProgressStage.ComparingSandboxToShadow, 1},
                    {ProgressStage.ComparingProjectToShadow, 1}
                }
            );
            progressHandler.IsIndeterminate = false;
            progressHandler.CurrentStage = ProgressStage.ComparingSandboxToShadow;
            progressHandler.CurrentStatus = "Starting comparison...";

            // One wrapper is shared by both helper threads, so their progress reports can reach
            // the same progressHandler at the same time.
            var progressReporterWrapper = new ProgressReporterWrapper(progressHandler);

            // This Sandbox connection is used both by the data thread and by the schema read,
            // unless a snapshot replaces the latter.
            var dataConnSource = Connections.ConnectionPropertiesFactory.CreateConnectionProperties(databaseProject.SandboxDatabaseProperties, sourceDatabaseName);
            var dataConnDest = Connections.ConnectionPropertiesFactory.CreateConnectionProperties(databaseProject.ShadowDatabaseProperties);
            Exception dataThreadException = null;
            // The data thread builds its own database objects and options, so it shares none of
            // them with the schema comparison running on the main thread. It publishes its result
            // through the static SandboxVsShadowData and the project's DidDataCompare flag.
            Thread dataSyncStaticThread = new Thread(() => {
                // Compare Data...
                try
                {
                    // Options come from the project for registration, while the table mappings and
                    // data comparison get the separate data-compare options from the settings.
                    IComparisonOptions options = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);
                    var db1 = ComparisonFactory.CreateDatabase();
                    db1.RegisterForDataComparison(dataConnSource, options);
                    var db2 = ComparisonFactory.CreateDatabase();
                    db2.RegisterForDataComparison(dataConnDest, options);
                    ITableMappings tableMappings = ComparisonFactory.CreateTableMappings();
                    tableMappings.Options = CompareOptionsProvider.ConfigureDataCompare(databaseProject.Settings);
                    tableMappings.CreateMappings(db1.Tables, db2.Tables);
                    DatabaseProject.SandboxVsShadowData = ComparisonFactory.CreateDataComparison();
                    DatabaseProject.SandboxVsShadowData.Options = tableMappings.Options;
                    databaseProject.DidDataCompare = DataSyncComparisonHelpers.CompareData(DatabaseProject.SandboxVsShadowData, db1, db2, tableMappings, progressReporterWrapper, databaseProject.Settings, logger);

                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception thrEx)
                {
                    // Recorded here instead of thrown, because an exception escaping a thread's
                    // delegate cannot be caught by the caller. The main thread checks this after
                    // Join.
                    dataThreadException = thrEx;
                }
            });

            IList<FileInfo> newFiles = new List<FileInfo>();
            IList<FileInfo> modifiedFiles = new List<FileInfo>();

            Exception offlineSchemaThreadException = null;
            Thread offlineSchemaThread = new Thread(() =>
            {
                try
                {
                    // The out arguments assign the captured newFiles and modifiedFiles locals. The
                    // main thread reads them only after joining this thread.
                    DatabaseToProjectSyncService.SyncDatabaseWithProject(databaseProject,
                        ProjectSyncType.OfflineSchemaModel,
                        null, progressReporterWrapper,
                        true,
                        databaseProject.SchemaModelDirectory,
                        false,
                        CompareObjectTypeReader.GetObjectTypesFromList(databaseProject.Settings.SyncToOfflineSchemaModelObjectTypes, DefaultObjectTypes.SchemaModel),
                        false,
                        databaseProject.Settings.SyncToOfflineSchemaModelBySchema,
                        out newFiles,
                        out modifiedFiles
                    );
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception thrEx)
                {
                    offlineSchemaThreadException = thrEx;
                }
            });
           
            // From here on, any exception other than cancellation is rewrapped by the catch below,
            // and the finally stops helper threads that are still running.
            try
            {
                // Both flags are reset before the data thread can start. The thread's own
                // assignment to DidDataCompare therefore cannot be overwritten by this reset.
                databaseProject.DidDataCompare = false;
                databaseProject.LoadedDataViews = false;
                // This same condition (setting on and baseline is Tip) also adds a progress stage
                // to Max and guards the later join, so the three must stay in step.
                if (databaseProject.Settings.SyncToOfflineSchemaModel && baselineSource == BaselineSource.Tip)
                {
                    offlineSchemaThread.Start();
                }

                // The data thread only starts when data comparison is requested and at least one
                // object is included for data sync. The join further down repeats this test.
                if (doDataCompare && databaseProject.Settings.IncludeObjectsInDataSyncRef.Any())
                {
                    dataSyncStaticThread.Start();
                }
                // Get schema comparison changes...
                var db1 = ComparisonFactory.CreateDatabase();
                // Assign status event handler and register objects to compare

                var db2 = ComparisonFactory.CreateDatabase();

                var options = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);
                progressHandler.CurrentStatus = "Reading Sandbox system catalog...";
                // The handler is attached only while the Sandbox is read, then removed, so later
                // status events from db1 do not advance the Sandbox stage.
                StatusEventHandler sandboxStatusHandler = new SharedUtilsProgressAdapter(stageProgress.StartNextStage(ProgressStage.ComparingSandboxToShadow)).StatusEventHandler;
                db1.Status += sandboxStatusHandler;
                if (sourceSnap == null)
                    db1.RegisterForSchemaComparison(dataConnSource, options);
                else
                    db1.LoadFromDisk(sourceSnap.FullName);
                db1.Status -= sandboxStatusHandler;
                progressHandler.CurrentStatus = "Reading Shadow system catalog...";

                db2.Status += new SharedUtilsProgressAdapter(stageProgress.StartNextStage(ProgressStage.ComparingProjectToShadow)).StatusEventHandler;

                db2.RegisterForSchemaComparison(dataConnDest, options);
                // The stored difference set is read again by RevertService to check whether any
                // schema difference is selected.
                databaseProject.SandboxVsShadow = db1.CompareWith(db2, options);

                // Every difference is selected so the comparison built below takes all of them
                // into account.
                foreach (IDatabaseDifference difference in databaseProject.SandboxVsShadow)
                {
                    difference.Selected = true;
                }

                IComparison sandboxVsShadow = ComparisonFactory.CreateComparison();
                sandboxVsShadow.BuildFromDifferences(databaseProject.SandboxVsShadow, options, true);

                // All selections are cleared again afterwards, so selection state on the stored
                // differences starts empty for later steps.
                foreach (IDatabaseDifference difference in databaseProject.SandboxVsShadow)
                {
                    difference.Selected = false;
                }

                var excludedObjects = databaseProject.Settings.ExcludedObjectsFromSyncRef;
                var excludedObjectsRegex = databaseProject.Settings.ExcludedObjectsFromImportRegex;
                // Adds a pattern matching functions named [cdc].[fn_cdc_…]. It is added to the
                // project settings' own list, which is handed to both the list appender and the
                // change factory below.
                excludedObjectsRegex.Add(new DatabaseObjectRegexItem("Function", new Regex("\\[cdc\\]\\.\\[fn_cdc_(.*?)\\]")));

                // Database rules are in source database
                var dependencyRule = DatabaseRuleProvider.CreateCombinedRule(db1);
                // Materialized once, because the violations are read by the appender and again for
                // every difference in the loop below.
                var dependencyRuleViolations = DatabaseRuleValidator.FindRuleViolations(db1, dependencyRule).ToList();

                progressHandler.CurrentStatus = "Populating schema change list...";
                PendingChangeListAppender.PopulatePendingChangeList(
                    options, 
                    databaseProject.PendingChanges, 
                    sandboxVsShadow, 
                    databaseProject.SandboxVsShadow, 
                    ChangeTarget.Sandbox, 
                    databaseProject.Settings.MigrationLogSchemaName,
                    databaseProject.Settings.MigrationLogTableName, 
                    databaseProject.Settings.MigrationLogViewName,
                    excludedObjects,
                    excludedObjectsRegex,
                    databaseProject.Settings.DeployChangesForProgrammableObjects,
                    databaseProject.Settings.DeployChangesImportObjectTypes,
                    dependencyRuleViolations);

                var deployChangesObjectTypes = CompareObjectTypeReader.GetObjectTypesFromList(databaseProject.Settings.DeployChangesImportObjectTypes, DefaultObjectTypes.DeployChanges);
                // Only differences of type DifferentObjectsWithSameIdentifier are rebuilt. They
                // get ChangeTarget.None, empty migration log names, and a deploy-on-change flag
                // that needs both the setting and a matching object type.
                foreach (var diff in databaseProject.SandboxVsShadow.Where(diff => diff.Type == DatabaseDifferenceType.DifferentObjectsWithSameIdentifier)) {
                    var deployOnChangeEnabled = databaseProject.Settings.DeployChangesForProgrammableObjects && deployChangesObjectTypes.Contains(diff.ObjectType);
                    var isBoundToDependentObjects = DifferenceRuleValidator.IsBoundToDependentObjects(diff, dependencyRuleViolations);

                    var pc = PendingSchemaChangeFactory.CreatePendingChange(
                        options, 
                        databaseProject.PendingChanges,
                        diff,
                        ChangeTarget.None, 
                        "",
                        "",
                        excludedObjects, 
                        excludedObjectsRegex, 
                        deployOnChangeEnabled,
                        isBoundToDependentObjects);
                    // This entry replaces the one the list appender above already made for the
                    // same difference.
                    // The comparison wraps its differences anew on each pass, so they are matched by name and type.
                    databaseProject.PendingChanges.RemoveAll(p => p is PendingSchemaChange schemaChange && schemaChange.SyncObject.Type == diff.Type && schemaChange.SyncObject.Name == diff.Name);
                    databaseProject.PendingChanges.Add(pc);
                }

                // IsAlive is checked before Join. A thread that has already finished is skipped,
                // and its recorded exception is still checked.
                if (doDataCompare && databaseProject.Settings.IncludeObjectsInDataSyncRef.Any())
                {
                    progressHandler.CurrentStatus = "Comparing data...";
                    if (dataSyncStaticThread.IsAlive)
                        dataSyncStaticThread.Join();
                    // This wrapped exception is caught by the general catch below and wrapped
                    // again with the "Error during compare." prefix.
                    if (dataThreadException != null)
                        throw new Exception("Could not compare static data: " + dataThreadException.Message, dataThreadException);

                    progressHandler.CurrentStatus = "Populating data changes...";
                    // Differing data rows are added first, then identical ones, both with the
                    // Sandbox connection string.
                    PendingDataChangesAppender.PopulatePendingDataList(databaseProject.PendingChanges, DatabaseProject.SandboxVsShadowData, ChangeTarget.Sandbox, ChangeTarget.Project, excludedObjects, databaseProject.SandboxDatabaseProperties.ConnectionString);
                    progressHandler.CurrentStatus = "Populating data list...";
                    PendingDataChangesAppender.PopulatePendingDataListIdentical(databaseProject.PendingChanges, DatabaseProject.SandboxVsShadowData, ChangeTarget.Sandbox, ChangeTarget.Project, excludedObjects, databaseProject.SandboxDatabaseProperties.ConnectionString);
                }
                progressHandler.CurrentStatus = "Sorting results...";
                // Sorting runs after every schema and data entry has been added, so the final
                // order covers both kinds.
                PendingChangesSelectionHelpers.SortPendingChanges(databaseProject.PendingChanges);

                // Auto-select all Pending Changes, so that any subsequent refresh starts from a known position
                progressHandler.CurrentStatus = "Selecting objects...";
                PendingChangesSelectionHelpers.AutoSelectPendingChanges(databaseProject.PendingChangesIncluded);

                if (databaseProject.Settings.SyncToOfflineSchemaModel && baselineSource == BaselineSource.Tip)
                {
                    progressHandler.CurrentStatus = "Synchronizing offline schema model...";
                    // The offline schema thread is joined late so that the file sync overlaps with
                    // the whole schema and data work above.
                    if (offlineSchemaThread.IsAlive)
                        offlineSchemaThread.Join();
                    if (offlineSchemaThreadException != null)
                        throw new Exception("Could not synchronize offline schema model: " + offlineSchemaThreadException.Message, offlineSchemaThreadException);

                    // ProjectFilesChanged is raised only when the sync actually created or changed
                    // files.
                    if (newFiles.Any() || modifiedFiles.Any())
                    {
                        var projectFilesArgs = new Events.ProjectFilesChangedEventArgs(new NullProgress<double>(), newFiles, modifiedFiles, false, null, databaseProject.Settings);
                        databaseProject.RaiseProjectFilesChanged(projectFilesArgs);
                    }
                }
                
                // Comparison is now complete. Update progress bar to max and update the status text accordingly.
                progressHandler.To = progressHandler.Max;
                progressHandler.CurrentStatus = "Finalizing comparison...";
                progressHandler.Reset();               

            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through unchanged, so callers can still tell it apart from a
                // failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure becomes a plain Exception. Its message carries the original
                // message, any inner message and both stack traces as text, and no inner exception
                // object is attached.
                throw new Exception("Error during compare. " + ex.Message +
                        (ex.InnerException != null
                            ? "Inner: " + ex.InnerException.Message + ", Inner Stack: " + ex.InnerException.StackTrace
                            : String.Empty) + ", Stack: " + ex.StackTrace);
            }
            finally
            {
                // Runs on success and failure alike. Only threads still in the Running state are
                // stopped, and the ThreadAbortException catch in each thread body keeps that abort
                // silent.
                if (dataSyncStaticThread.ThreadState == ThreadState.Running)
                    dataSyncStaticThread.Abort();
                if (offlineSchemaThread.ThreadState == ThreadState.Running)
                    offlineSchemaThread.Abort();
            }

            // The returned collection is the project's own, not a copy, and was already
            // auto-selected above.
            return databaseProject.PendingChangesIncluded;

        }
    }
}

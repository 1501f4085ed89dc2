/*
 * Generates a DeployOnce migration from the Sandbox-versus-Shadow differences and adds it to the
 * project. Selected structural differences are scripted into the migration file, and metadata is
 * added. Selected data changes are then appended to the same file. Deploy-changes import and
 * offline schema model sync run next. If nothing was selected the migration is cancelled. In
 * script-only mode it is reparsed and returned without project changes. Otherwise it is parsed
 * with style checks, marked as deployed in the sandbox, saved and added to the project. Each
 * return statement in the method returns true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RenbeDor.Baseline;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.PendingChanges;
using RenbeDor.Properties;
using RenbeDor.ProgressReporting;
using RenbeDor.SqlCompare;
using RenbeDor.Extensions;

namespace RenbeDor.Services
{
    public static class SandboxShadowProjectSyncService
    {
        public static bool SyncSandboxToShadowAndProject(IDatabaseProject databaseProject, bool generateScriptOnly, IProgress<double> progress,
            ProgressReporter progressHandler, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles, out Migration reparsedMigration)
        {
            progressHandler.CurrentStage = ProgressStage.GenMigrationScript;
            using (Migration reriderMigration =
                MigrationFactory.CreateNewMigrationFromProject(databaseProject, MigrationType.DeployOnce))
            {
                var progressReporterWrapper = new ProgressReporterWrapper(progressHandler);

                // Structural changes count as selected when any Sandbox-versus-Shadow difference
                // is selected. Data changes count only when a data compare ran and some table
                // still needs synchronization.
                bool structuralChangesSelected = databaseProject.SandboxVsShadow.Any(diff => diff.Selected);
                bool dataChangesSelected = databaseProject.DidDataCompare && DatabaseProject.SandboxVsShadowData != null && DatabaseProject.SandboxVsShadowData.TableDifferences.Any(x => x.NeedsSynchronization);
                bool usingFullTextCompare = structuralChangesSelected && databaseProject.SandboxVsShadow.Any(diff => diff.Selected && (diff.ObjectType == DatabaseObjectType.FullTextCatalog || diff.ObjectType == DatabaseObjectType.FullTextStoplist));

                if (structuralChangesSelected)
                {
                    var comparison = ComparisonFactory.CreateComparison();
                    IComparisonOptions options = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);
                    if (usingFullTextCompare)
                    {
                        // Object-existence checks are turned on only when a selected difference is
                        // a full-text catalog or stoplist.
                        CompareOptionsHelpers.SetOption(ref options, ComparisonOptions.ObjectExistenceChecks, true);
                    }

                    comparison.BuildFromDifferences(databaseProject.SandboxVsShadow, options);

                    CompareMessageLogger.LogCompareMessages(comparison);

                    // The script is written to the migration file before metadata and data sync,
                    // which both work on that file.
                    comparison.ExecutionBlock.SaveToFile(reriderMigration.MigrationFile.FullName);

                    progressHandler.CurrentStatus = "Parsing generated migration...";
                    if (usingFullTextCompare)
                    {
                        // We need to modify the generated migration to prevent the compare engine from getting screwed up by the full-text operations in it
                        _prependTextToFile(reriderMigration.MigrationFile, Resources.SqlMigrationHasFullTextMessage + Environment.NewLine + Environment.NewLine);

                    }
                }

                // The final argument is false only when full-text objects are involved, matching
                // the prefix added above.
                MigrationLoader.AddMetaData(reriderMigration, databaseProject.SqlDSP, !usingFullTextCompare);

                if (dataChangesSelected)
                {
                    // Only selected, sandbox-sourced data changes with the AddToProject action are
                    // passed to the data sync.
                    var selectedTableDataPendingChanges = databaseProject.PendingChangesIncluded.Where(c => c.Selected && c.Source == ChangeTarget.Sandbox && c is PendingDataChange && c.Action == ChangeAction.AddToProject);
                    DataSyncService.PerformDataSync(DatabaseProject.SandboxVsShadowData, databaseProject.SqlDSP, reriderMigration.MigrationFile, structuralChangesSelected, selectedTableDataPendingChanges);
                }

                // Both lists are assigned here, so every later return path leaves the out
                // parameters set.
                newFiles = new List<FileInfo>();
                modifiedFiles = new List<FileInfo>();

                if (databaseProject.Settings.DeployChangesForProgrammableObjects && !generateScriptOnly)
                {
                    // Every clause is joined by AND around the parenthesised OR. Before the first
                    // deploy-changes import, unselectable changes under deploy-changes control are
                    // swept in along with selected ones; afterwards only selected ones are. The
                    // migration log objects are always left out.
                    var deployChangesSupportedPendingChanges = databaseProject.PendingChanges
                        .Where(s =>
                            s.IsObjectUnderDeployChangesControl && (s.Selected
                                || (!databaseProject.Settings.DeployChangesInitialImportDone && !s.IsSelectable))
                                    && (!(s.ObjectType == "Table" &&
                                        s.ObjectName.Equals(databaseProject.Settings.MigrationLogTableName, StringComparison.InvariantCultureIgnoreCase)))
                                        && (!(s.ObjectType == "Schema" &&
                                        s.ObjectName.Equals(databaseProject.Settings.MigrationLogSchemaName, StringComparison.InvariantCultureIgnoreCase)))
                                        && (!(s.ObjectType == "View" &&
                                        s.ObjectName.Equals(databaseProject.Settings.MigrationLogViewName, StringComparison.InvariantCultureIgnoreCase)))
                            )
                        .ToList();

                    if (deployChangesSupportedPendingChanges.Count != 0)
                    {
                        progressHandler.CurrentStage = ProgressStage.InitProjectSync;
                        DatabaseObjectType[] objectTypesToSync =
                            CompareObjectTypeReader.GetObjectTypesFromList(
                                databaseProject.Settings.DeployChangesImportObjectTypes,
                                DefaultObjectTypes.DeployChanges);

                        IList<FileInfo> newFilesWithDc;
                        IList<FileInfo> modifiedFilesWithDc;
                        DatabaseToProjectSyncService.SyncDatabaseWithProject(databaseProject,
                            ProjectSyncType.DeployChanges,
                            deployChangesSupportedPendingChanges, progressReporterWrapper, false,
                            databaseProject.DeployChangesDirectory, false,
                            objectTypesToSync, true, databaseProject.Settings.DeployChangesImportSchemaFolders,
                            out newFilesWithDc, out modifiedFilesWithDc);

                        // Concat followed by ToList builds new lists each time rather than
                        // appending to the existing ones.
                        newFiles = newFiles.Concat(newFilesWithDc).ToList();
                        if(databaseProject.DeployChangesUnsupportedDirectory.Exists)
                        {
                            // Every .sql file under the unsupported folder, in all subfolders, is
                            // reported as new, whether or not this run wrote it.
                            FileInfo[]  unsupportedDcFiles=databaseProject.DeployChangesUnsupportedDirectory.GetFiles("*.sql",SearchOption.AllDirectories);
                            newFiles = newFiles.Concat(unsupportedDcFiles).ToList();
                        }
                        modifiedFiles = modifiedFiles.Concat(modifiedFilesWithDc).ToList();
                        // The first import flag is set only after a run that had at least one
                        // deploy-changes candidate.
                        if (!databaseProject.Settings.DeployChangesInitialImportDone)
                        {
                            databaseProject.Settings.DeployChangesInitialImportDone = true;
                        }
                    }
                }

                if (databaseProject.Settings.SyncToOfflineSchemaModel && !generateScriptOnly)
                {
                    OfflineSchemaModelSyncService.SyncToOfflineSchemaModelFromSandbox(databaseProject, progress, progressReporterWrapper);
                }


                // Cancels only after the deploy-changes and offline model syncs have already run,
                // so those files may exist even when no migration is kept.
                if (!structuralChangesSelected && !dataChangesSelected)
                {
                    reriderMigration.Cancel();
                }
                else
                {
                    // The migration file joins the new-file list only when it holds structural or
                    // data changes.
                    newFiles.Add(reriderMigration.MigrationFile);
                }

                // reparsedMigration is null on this path, and the file lists keep any
                // deploy-changes output.
                if (reriderMigration.IsCancelled)
                {
                    reparsedMigration = null;
                    progressHandler.CurrentStage = ProgressStage.FinalizeSync;
                    return true; // nothing to do
                }

                // In script-only mode the migration is parsed without style checks and returned
                // with empty file lists, and it isn't saved or added to the project.
                if (generateScriptOnly)
                {
                    // Enumerate over the script we just created
                    MigrationLoader.Load(reriderMigration, sqlDsp: reriderMigration.SqlDsp);
                    reparsedMigration = reriderMigration;
                    newFiles = new List<FileInfo>(); // Nothing added to project
                    modifiedFiles = new List<FileInfo>(); // nothing modified
                    return true;
                }

                // Enumerate over the script we just created, and generate stylecop checks for it
                MigrationLoader.Load(reriderMigration, generateStyleCopChecks: true, sqlDsp: reriderMigration.SqlDsp);

                progressHandler.CurrentStage = ProgressStage.VerifyMigrationScript;
                progressHandler.CurrentStatus = "Marking as deployed in Sandbox database...";
                // The migration is marked as deployed before it is saved and added to the project.
                MarkAsDeployedService.MarkAsDeployed(reriderMigration, databaseProject, true);

                reparsedMigration = reriderMigration;

                progressHandler.CurrentStatus = "Opening generated script for review...";

                progressHandler.CurrentStage = ProgressStage.FinalizeSync;
                reriderMigration.Save();

                databaseProject.AddMigration(reriderMigration);
            }

            return true;
        }
        /// <summary>
        /// Reads the whole file into memory, inserts the text at position 0, and rewrites the file
        /// as UTF-8.
        /// </summary>
        private static void _prependTextToFile(FileInfo prependTo, string textToPrepend)
        {
            var builder = new StringBuilder(File.ReadAllText(prependTo.FullName));
            builder.Insert(0, textToPrepend);
            File.WriteAllText(prependTo.FullName, builder.ToString(), Encoding.UTF8);
        }
    }
}

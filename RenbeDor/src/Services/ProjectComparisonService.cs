/*
 * Compares a source database with the scripts in a project folder and writes the selected
 * differences back into that folder. CompareWithProject builds one set of comparison options,
 * registers the source database and the folder as two comparison databases, and disposes both at
 * the end. _CompareDatabaseWithProject then selects differences, either from pending changes or
 * from supported object types, and passes them to ScriptFolderBuilder. Folder registration is
 * retried once, after deleting every .sql file, when it fails with a duplicate definition error
 * and markAsDeployed is false.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.PendingChanges;
using RenbeDor.ProgressReporting;
using RenbeDor.SqlCompare;
using System.Data.SqlClient;
using System;

namespace RenbeDor.Services
{
    public static class ProjectComparisonService
    {
        public static void CompareWithProject(IDatabaseProject databaseProject, ProjectSyncType syncType, IEnumerable<PendingChange> pendingChanges, ProgressReporterWrapper progressReporterWrapper, DirectoryInfo destinationFolder, DatabaseObjectType[] supportedObjectTypes, bool markAsDeployed, bool organiseFilesBySchema, IConnProperties syncSource)
        {
            ILiveConnectionInstructions sourceConnectionProperties = Connections.ConnectionPropertiesFactory.CreateConnectionProperties(syncSource, null);

            // Treat everything as dbo because schemas are folders for our Sync operation
            var sourceOptions = CompareOptionsProvider.ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDSP);
            // One options object is shared by both registrations and by the comparison, so both
            // sides are read under the same settings.
            sourceOptions = CompareOptionsProvider.ConfigureOfflineModelSync(sourceOptions);

            // Both comparison databases are disposed when the block ends, even if registration or
            // comparison throws.
            using (var sourceDB = ComparisonFactory.CreateDatabase())
            using (var projectDBFolder = ComparisonFactory.CreateDatabase())
            {
                System.Console.WriteLine("Registering database directly " + sourceConnectionProperties.DatabaseName);
                _RegisterSourceDatabase(sourceConnectionProperties, sourceDB, sourceOptions, progressReporterWrapper);

                // Refresh the model object with source from the filesystem
                System.Console.WriteLine("Registering database from project folder " + sourceConnectionProperties.DatabaseName);
                _RegisterProjectFolder(destinationFolder, projectDBFolder, progressReporterWrapper, sourceOptions, markAsDeployed);

                _CompareDatabaseWithProject(databaseProject, syncType, sourceDB, projectDBFolder, pendingChanges, supportedObjectTypes, sourceOptions, organiseFilesBySchema, destinationFolder);
            }
        }

        private static void _RegisterProjectFolder(DirectoryInfo destinationFolder, IDatabase projectDBFolder, ProgressReporterWrapper progressReporterWrapper, IComparisonOptions options, bool markAsDeployed)
        {
            // Refresh the model object with source from the filesystem
            var sourceBase = ComparisonFactory.CreateFolderDataSource(destinationFolder.FullName);
            // The folder is read before Register, which uses its DatabaseInformation.
            sourceBase.RefreshFromPath();

            try
            {
                // Status events from registration are forwarded to the progress reporter.
                projectDBFolder.Status += progressReporterWrapper.StatusCallback;
                projectDBFolder.Register(destinationFolder.FullName, sourceBase.DatabaseInformation, options);
            }
            catch (SqlException)
            {
                // A SqlException is rethrown unchanged, so it never reaches the
                // duplicate-definition retry below.
                throw;
            }
            catch (Exception e)
            {
                // Tidy up the migrations VS operates on the assumption that only a single file exists for each object.
                // The duplicate definition error is a comparison isssue in this context since we don't yet have a merge.
                if (!markAsDeployed && e.Message.Contains("duplicate definition"))
                {
                    // Every .sql file in the folder and its subfolders is deleted before the
                    // single retry. If the second Register fails, that exception propagates.
                    var fileList = destinationFolder.GetFiles("*.sql", SearchOption.AllDirectories);
                    foreach (var file in fileList)
                    {
                        file.Delete();
                    }

                    // Let's try again
                    projectDBFolder.Register(destinationFolder.FullName, sourceBase.DatabaseInformation, options);
                }
                else
                {
                    throw;
                }
            }
        }

        // Normalise the source data access
        private static void _RegisterSourceDatabase(ILiveConnectionInstructions sourceConnectionProperties, IDatabase sourceDB, IComparisonOptions options, ProgressReporterWrapper progressReporterWrapper)
        {
            // Register the sql server source
            sourceDB.Status += progressReporterWrapper.StatusCallback;

            // The source is registered for schema comparison with the same options used for the
            // folder.
            sourceDB.RegisterForSchemaComparison(sourceConnectionProperties, options);
        }

        private static void _CompareDatabaseWithProject(IDatabaseProject databaseProject, ProjectSyncType syncType, IDatabase sourceDB, IDatabase projectDBFolder, IEnumerable<PendingChange> pendingChanges, DatabaseObjectType[] supportedObjectTypes, IComparisonOptions options, bool organiseFilesBySchema, DirectoryInfo destinationFolder)
        {
            // The source is compared against the folder. If there are no differences, the folder
            // is left untouched.
            var differences = sourceDB.CompareWith(projectDBFolder, options);

            if (differences.Any())
            {
                // Select all changes that should be synchronized
                DifferencesSelectionHelpers.UnselectAllDifferences(differences);

                // Only null switches to object-type selection. A non-null list, even an empty one,
                // goes through pending-change selection.
                if (pendingChanges != null)
                {
                    DifferencesSelectionHelpers.SelectDifferencesFromPendingChanges(pendingChanges, differences);
                }
                else
                {
                    DifferencesSelectionHelpers.SelectDifferencesFromObjectTypes(supportedObjectTypes, databaseProject.Settings, differences);
                }

                // pendingChanges is passed on as received, so it may be null here.
                ScriptFolderBuilder.BuildFromDifferences(databaseProject, syncType, differences, options, organiseFilesBySchema, destinationFolder, pendingChanges);
            }
        }
    }
}

/*
 * Loads deploy-changes migrations and returns them in execution order without adding them to the
 * project. The scripts come from the deploy-changes folder and from any additional script folders
 * in settings. Files are read in parallel, then ordered first by the settings'
 * DeployChangesExecutionOrderRef list and then by their current Index. Index values are then
 * renumbered to follow the migrations already in databaseProject.Migrations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Build.Utilities;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.Filesystem;

namespace RenbeDor.Migrations
{
    public static class DeployChangeMigrationLoader
    {
        public static IList<Migration> LoadMigrations(IDatabaseProject databaseProject, IList<FileInfo> intermediateOutputFiles, IEnumerable<FileInfo> fileFilter, bool metaDataOnly, bool fixMetaData, TaskLoggingHelper logger)
        {
            var allDeployChangesFiles = MigrationScriptFileHelpers.GetScriptsFromProjectSubfolder(databaseProject.DeployChangesDirectory.FullName)
                                                                                    .OrderBy(x => x.FullName)
                                                                                    .ToList();
            // The filter narrows only the deploy-changes folder; scripts from the additional
            // folders are always included.
            if (fileFilter.Any())
            {
                allDeployChangesFiles = allDeployChangesFiles.Intersect(fileFilter, new FilePathFileInfoComparer()).ToList();
            }

            var directoryDeployChangesFiles = databaseProject.Settings.GetAdditionalScriptsSubFolders(databaseProject.ProjectRootFolder)
                .SelectMany(MigrationScriptFileHelpers.GetScriptsFromDirectory)
                .OrderBy(x => x.FullName);

            // Sorting the combined list by full path fixes the positions that become load-time
            // ordinals in _readMigrationsToDeployOnChange.
            var deployChangesFilesList = allDeployChangesFiles.Union(directoryDeployChangesFiles).OrderBy(o => o.FullName).ToList();

            var deployChangesMigrations = _readMigrationsToDeployOnChange(databaseProject, deployChangesFilesList, intermediateOutputFiles, metaDataOnly, fixMetaData, logger);
            
            var sortedDeployChangesMigrations = new List<Migration>();

            // Entries are matched by MigrationId. An entry with no loaded migration is skipped,
            // and a repeated ID is added only once.
            foreach (var item in databaseProject.Settings.DeployChangesExecutionOrderRef)
            {
                var match = deployChangesMigrations.FirstOrDefault(x => x.MigrationId.Equals(item.MigrationId));

                if (match != null)
                {
                    if (sortedDeployChangesMigrations.FirstOrDefault(x => x.MigrationId.Equals(match.MigrationId)) == null)
                    {
                        sortedDeployChangesMigrations.Add(match);
                    }
                }
            }

            var unsortedDeployChangeMigrations = deployChangesMigrations.Except(sortedDeployChangesMigrations);
            // Migrations not named in the reference list follow in order of their Index as loaded,
            // which gives them a stable order even though they come from an unordered bag.
            sortedDeployChangesMigrations.AddRange(unsortedDeployChangeMigrations.OrderBy(migr => migr.Index));

            var deployChangeMigrationPosition = 1;
            foreach (var deployChangeMigration in sortedDeployChangesMigrations)
            {
                // Indexes continue after the existing migrations. With 5 deploy-once migrations
                // and 3 deploy-changes scripts, the sorted scripts get 6, 7 and 8.
                deployChangeMigration.Index = databaseProject.Migrations.Count + deployChangeMigrationPosition;
                deployChangeMigrationPosition++;
            }

            return sortedDeployChangesMigrations;
        }

        /// <summary>
        /// Each ordinal is Migrations.Count plus the file's one-based position. With 5 existing
        /// migrations, the file at position 0 gets ordinal 6.
        /// </summary>
        private static ConcurrentBag<Migration> _readMigrationsToDeployOnChange(IDatabaseProject databaseProject, IEnumerable<FileInfo> deployChangesFiles, IEnumerable<FileInfo> intermediateOutputFiles, bool metaDataOnly, bool fixMetaData, TaskLoggingHelper logger)
        {
            var exceptions = new ConcurrentBag<Exception>();
            var deployChangesMigrations = new ConcurrentBag<Migration>();

            Parallel.ForEach(deployChangesFiles, (file, loopState, index) =>
            {
                try
                {
                    var migrationOrdinal = databaseProject.Migrations.Count + (int)index + 1;
                    var migrationToLoad = MigrationFactory.CreateAndLoadMigration(file, databaseProject.ProjectRootFolder, false, metaDataOnly, logger, databaseProject.SqlDSP, databaseProject.Settings.DeployOnceUseSemver, MigrationType.DeployChanges, intermediateOutputFiles, fixMetaData, migrationOrdinal);
                    deployChangesMigrations.Add(migrationToLoad);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            });

            // Failures from every worker are thrown together, so the caller gets no partial list.
            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
            return deployChangesMigrations;
        }
    }
}

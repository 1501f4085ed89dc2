/*
 * Rebuilds a database project's migration list. It clears the list, loads the deploy-once scripts
 * in parallel in the order OrderedMigrationProvider gives, and then checks their file names and
 * folders, reporting problems through the logger. It then appends the deploy-changes migrations
 * from DeployChangeMigrationLoader. The deploy-once migrations must already be in
 * databaseProject.Migrations at that point, because that loader numbers its migrations from
 * Migrations.Count. A non-empty file filter narrows both script sets and marks the project as
 * filtered. Load failures are collected and thrown together as one AggregateException.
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
    public static class DatabaseProjectMigrationLoader
    {
        /// <summary>
        /// A null or empty fileFilter means every script is loaded. With a null logger, all name,
        /// folder and programmable-object checks are skipped silently.
        /// </summary>
        public static void LoadMigrationsIntoProject(IDatabaseProject databaseProject, TaskLoggingHelper logger = null, IEnumerable<FileInfo> fileFilter = null, bool fixMetaData = false)
        {
            // Replacing null with an empty list matters beyond this method:
            // DeployChangeMigrationLoader calls Any() on the filter without a null check.
            if (fileFilter == null) fileFilter = new List<FileInfo>();

            // Clearing first means a repeated call rebuilds the list rather than appending
            // duplicates.
            databaseProject.Migrations.Clear();

            var deployOnceFilesList = OrderedMigrationProvider.GetOrderedDeployOnceMigrations(
                    MigrationScriptFileHelpers.GetScriptsFromProjectSubfolder(databaseProject.MigrationsDirectory.FullName),
                    databaseProject.Settings.DeployOnceUseSemver,
                    databaseProject.MigrationSemVerDirectories)
                .ToList();

            var deployOnceFilesListFiltered = deployOnceFilesList;
            // Intersect yields elements in the order of the first sequence, so the filtered list
            // keeps deploy order; paths are matched through FilePathFileInfoComparer.
            if (fileFilter.Any())
            {
                deployOnceFilesListFiltered = deployOnceFilesList.Intersect(fileFilter, new FilePathFileInfoComparer()).ToList();
            }

            //This flag enables us to deal with scenarios where the developer specifies a file filter and we want to apply some special logic.
            databaseProject.IsFiltered = deployOnceFilesListFiltered.Count != deployOnceFilesList.Count;
            // The loop bodies run concurrently, so results and errors go into thread-safe bags
            // rather than a List.
            var deployOnceMigrationsToAdd = new ConcurrentBag<Migration>();
            var deployOnceExceptions = new ConcurrentBag<Exception>();
            var intermediateOutputFiles = databaseProject.GetIntermediateOutputFiles();
            // index is the file's position in the filtered, ordered list, not the order in which
            // workers finish.
            Parallel.ForEach(deployOnceFilesListFiltered, (file, state, index) =>
            {
                try
                {
                    // One-based ordinal, so position 0 becomes 1. When filtered, null is passed
                    // instead, because a position within a subset would not match the position in
                    // the full list.
                    var migrationOrdinal = (int)index + 1;
                    deployOnceMigrationsToAdd.Add(MigrationFactory.CreateAndLoadMigration(file, databaseProject.ProjectRootFolder, false, true, logger, databaseProject.SqlDSP, databaseProject.Settings.DeployOnceUseSemver, MigrationType.DeployOnce, intermediateOutputFiles, fixMetaData, databaseProject.IsFiltered ? null : ((int?)migrationOrdinal)));
                }
                catch (Exception ex)
                {
                    deployOnceExceptions.Add(ex);
                }
            });

            // Any single failure aborts the whole load; no deploy-once migrations have been added
            // to the project yet.
            if (deployOnceExceptions.Any())
            {
                throw new AggregateException(deployOnceExceptions);
            }

            // The bag has no order, so sorting by the position in the (filtered) file list restores
            // deploy order before any checks use First() or Last(). Index is null when filtered.
            databaseProject.Migrations.AddRange(deployOnceMigrationsToAdd.OrderBy(migr => deployOnceFilesListFiltered.IndexOf(migr.MigrationFile)));
            
            // Detect any errors in migrations filenames and folders.
            var deployOnceMigrations = databaseProject.Migrations.Where(x => x.MigrationType == MigrationType.DeployOnce).ToList();
            if (logger != null)
            {
                if (deployOnceMigrations.Count > 0)
                {
                    // Error: Discrepancy in lead migration lengths (Ex: 1_DeployOnce.sql vs 00011_DeployOnce.sql)
                    // Log an error if the file prefix (eg. '0001' from '0001_DeployOnce.sql') has a different length than the first migration.
                    var allMigrationsHavePrefix = deployOnceMigrations.All(x => x.FilePrefix != null);
                    // Prefix lengths are compared only without semver, where plain name ordering
                    // makes "10_" sort before "2_". The check is also skipped if any migration has
                    // no prefix.
                    if (allMigrationsHavePrefix && !databaseProject.Settings.DeployOnceUseSemver)
                    {
                        // The first migration in deploy order sets the expected width. With
                        // "0001_A.sql" first (width 4), "00011_B.sql" (width 5) is counted as
                        // inconsistent.
                        var leadPrefixLength = deployOnceMigrations.First().FilePrefix.Length;
                        var inconsistentMigLengths = deployOnceMigrations.Where(x => x.FilePrefix.Length != leadPrefixLength).ToList();
                        if (inconsistentMigLengths.Count > 0)
                        {
                            logger.LogError($"The length of the numeric prefix for {inconsistentMigLengths.Count} migration script(s) is inconsistent (eg. \"{deployOnceMigrations.First().SubPath}\" vs \"{inconsistentMigLengths.First().SubPath}\"), which could lead to the scripts being executed in an unintended order. Please rename the file(s) to ensure that the prefix is consistent in length.");
                        }
                    }
                }
            }
            
            // Detect any errors for SemVer folder checks.
            if (logger != null && deployOnceMigrations.Count > 0 && databaseProject.Settings.DeployOnceUseSemver)
            {
                // Migrations holds only deploy-once entries here, because deploy-changes entries
                // are appended later, so these semver checks see only deploy-once scripts.
                // Directory paths are compared case-insensitively.
                var migrationsInRoot = databaseProject.Migrations.Where(x => x.MigrationFile.Directory.FullName.Equals(databaseProject.MigrationsDirectory.FullName, StringComparison.OrdinalIgnoreCase)).ToList();
                if (migrationsInRoot.Count != 0)
                {
                    // Worked cases: one root script gives "", two give "(as well as 1 other) ",
                    // three give "(as well as 2 others) ". Only the first root script gets the
                    // error entry.
                    var pluralizationSuffix = string.Empty;
                    if (migrationsInRoot.Count > 1)
                    {
                        pluralizationSuffix = $"(as well as {migrationsInRoot.Count - 1} other{(migrationsInRoot.Count > 2 ? "s" : "")}) ";
                    }

                    var migr = migrationsInRoot.First();
                    logger.LogError("", "", "", migr.MigrationFile.FullName, 0, 0, 0, 0, $"This script {pluralizationSuffix}is stored in the root folder of the project, rather in a semantic version folder. Please move the script(s) to a subfolder named with a semantic version in the [major].[minor].[patch] format. For example, the path of this script might be {Path.Combine(databaseProject.Settings.DeployOnceSubFolder, "1.0.0", migr.MigrationFile.Name)}");
                }

                // A null ContainingVersion is treated as a folder name that failed to parse as a
                // semver. Root scripts are excluded because they were already reported above.
                var invalidFolderSemVerMigrations = databaseProject.Migrations
                    .Where(x => x.ContainingVersion == null && !migrationsInRoot.Contains(x)).ToList();
                foreach (var migr in invalidFolderSemVerMigrations)
                {
                    logger.LogError("", "", "", migr.MigrationFile.FullName, 0, 0, 0, 0, $"The name of the containing folder '{migr.MigrationFile.Directory.Name}' is not a valid semantic version. Please rename the folder in the [major].[minor].[patch] format, eg. 1.1.1 or 1.2.0-MyVersion, or alternately move the migration to a folder with a semantically valid version name.");
                }

                // Illegal migration folder naming error?
                var illegalMigrationNamingErrors = databaseProject.Migrations
                    .Where(x => !migrationsInRoot.Contains(x)
                                && databaseProject.MigrationSemVerDirectories.All(d => !d.FullName.Equals(x.MigrationFile.DirectoryName, StringComparison.OrdinalIgnoreCase))
                                && !invalidFolderSemVerMigrations.Contains(x)
                    );
                // One error per script that is neither in the root nor in an unparseable folder,
                // but whose directory is not among MigrationSemVerDirectories.
                foreach (var illegalMigrationNamingError in illegalMigrationNamingErrors)
                {
                    logger.LogError("", "", "", illegalMigrationNamingError.MigrationFile.FullName, 0, 0, 0, 0, string.Format(Properties.Resources.InvalidDeployOnceMigrationFolderBuildError, illegalMigrationNamingError.MigrationFile.Directory.Name));
                }
                if (databaseProject.IsMigrationVersionAheadOfAssemblyVersion)
                {
                    // Last() is the latest deploy-once migration, because the list was sorted into
                    // deploy order above.
                    var lastMigration = databaseProject.Migrations.Last();
                    logger.LogError("", "", "", lastMigration.MigrationFile.FullName, 0, 0, 0, 0,
                        $"The semver defined by the last migration folder name ({databaseProject.LastFolderVersion}) is later than the canonical version defined by the assembly info ({databaseProject.AssemblyVersion}). " +
                        "Please ensure that the versions are in-sync by updating the assembly info (under the SQLCLR tab of Project Properties). Alternately, remove the 'Properties\\AssemblyInfo.cs' file from the project if you would like to define the canonical version by the folder name instead.");
                }
            }

            // Deploy-changes scripts are loaded whatever the semver and logger settings are, and
            // receive the same filter and intermediate output files.
            var deployChangesMigrations = DeployChangeMigrationLoader.LoadMigrations(databaseProject, intermediateOutputFiles, fileFilter, true, fixMetaData, logger);

            if (databaseProject.Settings.DeployChangesForProgrammableObjects)
            {
                databaseProject.Migrations.AddRange(deployChangesMigrations);
            }
            else
            {
                // With programmable objects disabled, only scripts under DeployChangesSubFolder
                // are dropped; scripts from additional script folders are still added.
                var results = deployChangesMigrations.Where(migr => migr.SubPath.StartsWith(databaseProject.Settings.DeployChangesSubFolder, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                databaseProject.Migrations.AddRange(deployChangesMigrations.Except(results));

                if (results.Any() && logger != null)
                {
                    var migr = results.First();
                    var msg = $"Programmable Objects are disabled but there are {results.Count} script(s) present in the {databaseProject.Settings.DeployChangesSubFolder} folder (eg. \"{migr.SubPath}\"). These scripts will not be included in the build. If you wish to include them in the build, please enable Programmable Objects in Project Settings.";
                    // One warning covers every dropped script, citing the count and the first one
                    // as an example.
                    logger.LogWarning("", "", "", migr.MigrationFile.FullName, 0, 0, 0, 0, msg);
                }
            }
        }
    }
}

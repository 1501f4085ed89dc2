/*
 * Chooses which project migrations are to be recorded as already deployed when an existing
 * database is baselined, instead of being run. GetBaselineMigrationList is the build-facing entry
 * point: it acts only for a BaselineExistingDatabase deploy with the baseline check on. It then
 * either calls GetBaselineMigrations or reports that a baseline must be configured.
 * GetBaselineMigrations picks one of two rule sets: a legacy one driven by BaselineAllMigrations,
 * BaselineUpToMigrationId and an exclusion list, or a semantic-version one keyed on the baseline
 * version. Every choice is read from DatabaseProjectSettings, and no method adds to or removes
 * from the input list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Entities;
using log4net;
using Microsoft.Build.Utilities;

namespace RenbeDor.Baseline
{
    public static class BaselineMigrationProvider
    {
        /// <summary>
        /// With DeployOnceUseSemver off, the legacy rules decide. With it on, the semver selection
        /// is returned only when SemverInitialBaseline is set, and null is returned otherwise.
        /// </summary>
        public static IList<Migration> GetBaselineMigrations(List<Migration> migrations, SemVersion baselineVersion,
            DatabaseProjectSettings settings)
        {
            if (!settings.DeployOnceUseSemver)
            {
                return _getBaselineMigrationsLegacy(migrations, settings);
            }

            var baselineMode = settings.SemverInitialBaseline;

            if (baselineMode)
            {
                return GetBaselineMigrationsSemver(migrations, baselineVersion, settings);
            }

            return null;
        }

        /// <summary>
        /// Takes every DeployOnce migration whose ContainingVersion equals baselineVersion. When
        /// deployOnceOnly is false and BaselineAllDeployChangesMigrations is set, it appends every
        /// DeployChanges migration of any version. For example, with DeployOnce A (1.0) and B
        /// (1.1), DeployChanges C, and baselineVersion 1.1, the result is [B], or [B, C] with that
        /// setting on.
        /// </summary>
        public static IList<Migration> GetBaselineMigrationsSemver(ICollection<Migration> migrations,
            SemVersion baselineVersion, DatabaseProjectSettings settings, bool deployOnceOnly = false)
        {
            var baselineAll = settings.BaselineAllDeployChangesMigrations;

            var deployOnce = new List<Migration>();
            deployOnce.AddRange(migrations.Where(migr => migr.MigrationType == MigrationType.DeployOnce &&
                                                         migr.ContainingVersion == baselineVersion));

            if (deployOnceOnly)
            {
                return deployOnce;
            }


            var deployChanges =  new List<Migration>();

            if (baselineAll)
            {
                deployChanges.AddRange(migrations.Where(x => x.MigrationType == MigrationType.DeployChanges));
            }

            return deployOnce.Concat(deployChanges).ToList();
        }

        /// <remarks>
        /// When no migrations are to be baselined, returns an empty list (or possibly null)
        /// <para>If user has requested baseline and conditions are infeasable, returns an empty list.</para>
        /// <para>If user has not requested baseline and conditions are infeasable, 
        /// logs an error unless building with the VS IDE (which can instead prompt for options as required),
        /// and will always return an empty list.</para>
        /// <para>The specified <paramref name="migrations"/> parameter will not be modified.</para>
        /// </remarks>
        public static IList<Migration> GetBaselineMigrationList(List<Migration> migrations, IDatabaseProject databaseProject,
            DeployType buildTypeRequired, Connections.IConnProperties targetConn, TaskLoggingHelper logger = null)
        {
            // Starts empty, so any other deploy type or a skipped baseline check yields no
            // baselined migrations.
            IList<Migration> result = new List<Migration>();
            if (buildTypeRequired == DeployType.BaselineExistingDatabase && !databaseProject.Settings.SkipBaselineCheck)
            {
                if (databaseProject.Settings.HasUserAskedForBaseline)
                {
                    result = GetBaselineMigrations(migrations, databaseProject.BaselineVersion, databaseProject.Settings);
                    // An empty selection after an explicit request becomes a build error against
                    // the project file, or an exception when no logger is given.
                    if (result.Count == 0)
                    {
                        var notFoundError = string.Format("Could not find the specified Migration '{0}' to use as the baseline for this database",
                                databaseProject.Settings.BaselineUpToMigrationId);
                        if (logger == null) throw new Exception(notFoundError);
                        logger.LogError(
                            "", "", "", 
                            databaseProject.Settings.MSBuildProjectFullPath,
                            0, 0, 0, 0,
                            notFoundError);
                    }
                }
                else
                {
                    if (!databaseProject.Settings.BuildingInsideVisualStudio)
                    {
                        var error = string.Format(
                            "The existing database [{0}] on [{1}] needs to be baselined prior to deployment (a baseline is required to ensure that existing database objects are not affected during an initial RenbeDor project deployment). Please provide a value for the BaselineUpToMigrationId property (GUID or filename of a file within the {2} folder) or specify BaselineAllMigrations=True to set all current project migrations as already deployed. Alternatively, you can attempt to deploy without a baseline by specifying SkipBaselineCheck=True",
                                targetConn.DatabaseName,
                                targetConn.DatabaseServerDisplay,
                                databaseProject.Settings.DeployOnceSubFolder);
                        if (logger != null)
                        {
                            logger.LogError(
                                "", "", "",
                                databaseProject.Settings.MSBuildProjectFullPath,
                                0, 0, 0, 0, 
                                error);
                        }
                        else { throw new Exception(error); }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the legacy options in priority order. BaselineAllMigrations combined with
        /// BaselineUpToMigrationId is rejected. BaselineAllMigrations alone yields only DeployOnce
        /// migrations unless BaselineAllDeployChangesMigrations is set; in that case it yields all
        /// migrations minus any listed exclusions. Otherwise, DeployOnce migrations are taken in
        /// order up to and including the one named by BaselineUpToMigrationId.
        /// </summary>
        private static IList<Migration> _getBaselineMigrationsLegacy(IList<Migration> migrations, DatabaseProjectSettings settings)
        {
            bool baselineAll = settings.BaselineAllMigrations;

            bool baselineAllDeployChanges = settings.BaselineAllDeployChangesMigrations;

            bool excludedMigrationsSelected = settings.BaselineExcludedMigrations.Count != 0;

            string baselineUpToMigrationId = settings.BaselineUpToMigrationId;

            // A null id counts as empty, so BaselineAllMigrations with no id passes this check.
            if (baselineAll && (baselineUpToMigrationId ?? string.Empty).Length != 0)
            {
                throw new Exception(string.Format("Invalid property combination: BaselineAllMigrations '{0}', BaselineUpToMigrationId = '{1}'. Please specify one of these parameters only.", baselineAll, baselineUpToMigrationId));
            }

            if (baselineAll && !baselineAllDeployChanges)
            {
                return migrations.Where(x => x.MigrationType == MigrationType.DeployOnce).ToList();
            }

            if (baselineAll && excludedMigrationsSelected)
            {
                var excluded = new List<Migration>();
                foreach (var migrId in settings.BaselineExcludedMigrations)
                {
                    // Each exclusion entry is parsed with new Guid, which throws on text that is
                    // not a GUID; ids that match no migration are ignored.
                    var currMigr = migrations.FirstOrDefault(migr => migr.MigrationId.Equals(new Guid(migrId)));
                    if (currMigr != null)
                    {
                        excluded.Add(currMigr);
                    }
                }

                // Except yields a set difference, so repeated entries in the input also appear
                // only once.
                return migrations.Except(excluded).ToList();
            }

            if (baselineAll)
            {
                // Returns the caller's own list instance rather than a new list.
                return migrations;

            }

            //migrationID or file name supplied
            Guid migId;
            Guid.TryParse(baselineUpToMigrationId, out migId);
            bool isGuuid = true;

            var result = new List<Migration>();
            var deployChanges = new List<Migration>();
            // DeployChanges migrations are collected up front but added only once the target is
            // found, after the DeployOnce migrations up to it.
            if (baselineAllDeployChanges)
            {
                deployChanges.AddRange(migrations.Where(x => x.MigrationType == MigrationType.DeployChanges));
            }

            foreach (var migration in migrations.Where(x => x.MigrationType == MigrationType.DeployOnce))
            {
                result.Add(migration);
                // A migration matches on its MigrationId or on its exact, case-sensitive file
                // name. For DeployOnce A, B, C with the id naming B, the result is [A, B] plus any
                // collected DeployChanges migrations, and C is not included.
                if ((isGuuid && migration.MigrationId.Equals(migId)) || (migration.MigrationFile.Name.Equals(baselineUpToMigrationId)))
                {
                    result.AddRange(deployChanges);
                    return result;
                }
            }

            //requested migration ID or filename not found. Return empty list.
            return new List<Migration>();
        }

    }
}

/*
 * Decides how a shadow database must be brought in line with the project: create it, drop and
 * rebuild it, deploy only the unapplied migrations, or do nothing. It compares the project's
 * migrations, optionally narrowed to a baseline set, with the rows of the shadow's migration log.
 * The checks cover counts, checksums, order of application and sequence order, and any divergence
 * in applied history leads to a rebuild. Each outcome is logged at debug level with the counts
 * behind it.
 */
using log4net;
using RenbeDor.Baseline;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.Migrations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenbeDor
{
    public static class ShadowDeployTypeProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ShadowDeployTypeProvider));

        public static DeployType GetDeployTypeForShadow(IDatabaseProject databaseProject, IEnumerable<Migration> baseline)
        {
            var settings = databaseProject.Settings;
            var shadow = databaseProject.ShadowDatabaseProperties;

            var projectMigrations = databaseProject.Migrations;

            if (baseline != null)
            {
                // Project migrations are narrowed to those whose ids appear in the baseline,
                // keeping project order. All counts and comparisons below use this filtered list.
                var baselineMigrationsById = new HashSet<Guid>(baseline.Select(o => o.MigrationId));
                
                projectMigrations = projectMigrations.Where(o => baselineMigrationsById.Contains(o.MigrationId)).ToList();
            }

            var projectMigrationCount = projectMigrations.Count;
            
            // The cheap existence checks come first: a missing database means create, and a
            // missing log table means rebuild. Neither check opens the log data context.
            if (!shadow.DoesDatabaseExist())
            {
                Log.Debug($"{shadow.DatabaseName}: A full build/deploy of the database will be required as the database does not yet exist. ProjectCount: {projectMigrationCount}");
                return DeployType.CreateNewDatabase;
            }
            

            if (!shadow.DoesMigrationTableExist(settings.MigrationLogSchemaName, settings.MigrationLogTableName, isView: false))
            {
                Log.Debug($"{shadow.DatabaseName}: A full drop/build/deploy of the database will be required as the MigrationLog table doesn't exist and there are unapplied migrations. ProjectCount: {projectMigrationCount}");
                return DeployType.DropAndRebuild;
            }


            // The data context reads the shadow's migration log and is disposed once the decision
            // is made.
            using (var logDataContext = new RenbeDorLinqToMigrationsDataContext(shadow.ConnectionString))
            {
                var migrations = MigrationLogHelpers.GetAppliedMigrations(shadow, databaseProject.Settings, logDataContext).ToList();
                var migrationCount = migrations.Count;

                var projectBaselineMigrations = ProjectBaselineHelpers.GetProjectBaselineForTarget(projectMigrations, migrations);
                var projectBaselineMigrationCount = projectBaselineMigrations.Count();

                var projectAppliedMigrations = MigrationLogHelpers.GetAppliedMigrations(projectMigrations, migrations);
                var projectAppliedMigrationsCount = projectAppliedMigrations.Count;

                var completeMessage = $"ProjectBaselineCount: {projectBaselineMigrationCount}, TargetAppliedCount: {migrationCount}, ProjectCount: {projectMigrationCount}, ProjectAppliedCount: {projectAppliedMigrationsCount}";

                // ToDictionary throws if the log holds the same migration_id twice, so duplicate
                // log rows abort the decision with an exception.
                var appliedMigrationChecksums = migrations.ToDictionary(o => o.migration_id, o => o.script_checksum);
                var appliedMigrationOrder = migrations.ToDictionary(o => o.migration_id, o => o.complete_dt);

                // Keeps the project migrations already present in the log whose checksum still
                // matches, accepting DeployChanges migrations whatever their checksum. They are
                // ordered by completion time in the log. For example, a DeployOnce script edited
                // after deployment drops out here.
                var projectAppliedMigrationsThatHaveValidChecksums =
                    projectMigrations.Where(o => appliedMigrationChecksums.ContainsKey(o.MigrationId))
                        .Where(o
                            => o.MigrationType == MigrationType.DeployChanges
                               || appliedMigrationChecksums[o.MigrationId] == o.Checksum)
                        .OrderBy(o => appliedMigrationOrder[o.MigrationId])
                        .ToList();

                var lastMigrationDate = shadow.GetLastDeployedMigrationDate(settings.MigrationLogSchemaName, settings.MigrationLogTableName);
                var lastObjectModifiedDate = shadow.GetLastObjectModifiedDate(settings.MigrationLogSchemaName, settings.MigrationLogTableName, settings.MigrationLogViewName);
                    
                var identicalProjectBaselineCount = projectAppliedMigrationsThatHaveValidChecksums.Count;
                completeMessage = $"ProjectBaselineIdenticalCount: {identicalProjectBaselineCount}, LastMigrationApplied: {(lastMigrationDate.HasValue ? lastMigrationDate.ToString() : "unknown")}, LastObjectModified: {(lastObjectModifiedDate.HasValue ? lastObjectModifiedDate.ToString() : "unknown")}, {completeMessage}";

                // Every log row must be matched by an intact project migration. For example, if
                // the log has 5 rows but only 4 project migrations are intact because one was
                // edited or removed, the database is rebuilt.
                if (migrationCount > identicalProjectBaselineCount)
                {
                    Log.Debug($"{shadow.DatabaseName}: A full drop/build/deploy of the database will be required as the database has more migrations applied than match between the project and the target. " + completeMessage);
                    return DeployType.DropAndRebuild;
                }

                // With DeployChanges migrations ignored, the intact applied migrations in
                // deployment order must equal the baseline sequence from ProjectBaselineHelpers
                // element by element.
                if (!projectAppliedMigrationsThatHaveValidChecksums.Where(migr => migr.MigrationType != MigrationType.DeployChanges).SequenceEqual(projectBaselineMigrations.Where(migr => migr.MigrationType != MigrationType.DeployChanges)))
                {
                    Log.Debug($"{shadow.DatabaseName}: A full drop/build/deploy of the database will be required as the content or ordering of project scripts has changed. " + completeMessage);
                    return DeployType.DropAndRebuild;
                }

                //rare case: !==, but all relevant ones intact
                if (migrationCount > projectMigrationCount)
                {
                    Log.Debug($"{shadow.DatabaseName}: A full drop/build/deploy of the database will be required as one or more of the trailing scripts has been removed from the project. " + completeMessage);
                    return DeployType.DropAndRebuild;
                }

                // These are log rows whose file name carries a sequence prefix, in the order they
                // completed.
                var oncePerDbMigrationOrderApplied =
                    migrations.Where(o => _isDeployOnceMigration(o.script_filename))
                        .OrderBy(o => o.complete_dt)
                        .ToList();


                
                // These are the non-DeployChanges project migrations in project list order,
                // compared position by position with the applied order below.
                var projectSequence = projectMigrations
                    .Where(p => p.MigrationType != MigrationType.DeployChanges)
                    .OrderBy(p => projectMigrations.IndexOf(p))
                    .ToList();

                var rearranged = false;
                
                var i = 0;
                // Walks both sequences in step and stops at the first id mismatch. For example,
                // applied A,B against project A,C,B mismatches at position 1, so the database is
                // rebuilt.
                foreach (var p in projectSequence)
                {
                    // Project migrations beyond the applied count are new and are not compared.
                    // For example, applied A,B against project A,B,C passes.
                    if (i >= oncePerDbMigrationOrderApplied.Count)
                    {
                        break;
                    }

                    if (oncePerDbMigrationOrderApplied[i].migration_id != p.MigrationId)
                    {
                        rearranged = true;
                        break;
                    }
                    
                    i++;
                }

                if (rearranged)
                {
                    Log.Debug($"{shadow.DatabaseName}: A full drop/build/deploy of the database will be required as the project script sequence has been rearranged since the last deployment. " + completeMessage);
                    return DeployType.DropAndRebuild;
                }


                // At this point all applied history is intact and in order. Unapplied project
                // migrations, for example 6 in the project with 4 applied, mean an incremental
                // BuildOnly deploy; otherwise nothing is needed.
                if (projectAppliedMigrationsCount != projectMigrationCount)
                {
                    Log.Debug($"{shadow.DatabaseName}: An incremental build/deploy of the database will be required as there are unapplied migrations. " + completeMessage);
                    return DeployType.BuildOnly;
                }
                else
                {
                    Log.Debug(string.Format($"{shadow.DatabaseName}: No build is required as all migrations have been applied. " + completeMessage));
                }
            }



            return DeployType.None;
        }

        /// <summary>
        /// A log script counts as deploy-once when TryParseFilePrefix returns a value for its file
        /// name, with the directory part removed first.
        /// </summary>
        private static bool _isDeployOnceMigration(string scriptFilename)
        {
            var sequenceNumberFromFileName = Path.GetFileName(scriptFilename).TryParseFilePrefix();

            return sequenceNumberFromFileName != null;
        }
    }
}

/*
 * Classifies the target database's baseline state by matching project migrations against the rows
 * in its migration log. Three outputs are filled: project migrations present in the log (the
 * baseline), those absent from it (unbaselined), and those MigrationLogHelpers reports as not
 * applied. A BaselineSource value is returned. If the database does not exist, all three outputs
 * are null and Unknown is returned.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Migrations;

namespace RenbeDor.Baseline
{
    public static class BaselineStatusProvider
    {
        internal static BaselineSource GetBaselineForTargetDatabase(List<Migration> projectMigrations,
            IDatabaseProject databaseProject, IConnProperties connProperties, out IEnumerable<Migration> baselineMigrations, out IEnumerable<Migration> unbaselinedMigrations, out IEnumerable<Migration> unappliedMigrations)
        {
            // The data context is created before the existence check, so it is disposed on both
            // return paths.
            using (var renbedorDataContext = new RenbeDorLinqToMigrationsDataContext(connProperties.ConnectionString))
            {
                if (!connProperties.DoesDatabaseExist())
                {
                    baselineMigrations = null;
                    unbaselinedMigrations = null;
                    unappliedMigrations = null;

                    return BaselineSource.Unknown;
                }

                // Materialised once because the log rows are read twice below.
                List<__MigrationLog> dbMigrations = MigrationLogHelpers.GetAppliedMigrations(connProperties, databaseProject.Settings, renbedorDataContext).ToList();

                baselineMigrations = ProjectBaselineHelpers.GetProjectBaselineForTarget(projectMigrations, dbMigrations);

                // Except uses Migration's equality and also drops duplicate entries from
                // projectMigrations.
                unbaselinedMigrations = projectMigrations.Except(baselineMigrations).ToList();

                var appliedMigrations = MigrationLogHelpers.GetAppliedMigrations(projectMigrations, dbMigrations);
                unappliedMigrations = projectMigrations.Except(appliedMigrations).ToList();

                // Some logged and some not gives LastDeployed; all logged gives Tip. For example,
                // 5 project migrations with 3 in the log gives LastDeployed.
                if (baselineMigrations.Any())
                {
                    return unbaselinedMigrations.Any() ? BaselineSource.LastDeployed : BaselineSource.Tip;
                }

                // With nothing logged, unbaselined holds every distinct project migration, so a
                // count of 0 means the project is empty (None); otherwise Pending.
                return unbaselinedMigrations.Count() == 0 ? BaselineSource.None : BaselineSource.Pending;
            }
        }
    }
}

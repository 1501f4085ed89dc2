using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using RenbeDor.Baseline;
using RenbeDor.Connections;
using RenbeDor.Entities;

namespace RenbeDor.Migrations
{
    /// <summary>
    /// Decides which migrations a target still needs and which DeployType that takes.
    /// </summary>
    public static class UnappliedMigrationProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (UnappliedMigrationProvider));

        /// <summary>
        /// Gets unapplied migrations (to that target connection) together with indication of target deploy type required (such as build, deploy, etc.).
        /// </summary>
        /// <param name="allMigrations">A complete list of migrations to get unapplied migrations for.</param>
        /// <param name="targetConnection">Relevant database target connection.</param>
        /// <param name="databaseProject">Relevant database project.</param>
        /// <param name="baseline">Baseline to apply. Can be null.</param>
        /// <param name="buildTypeRequired">Indicates which build type is required.</param>
        public static IList<Migration> GetUnappliedMigrations(IEnumerable<Migration> allMigrations, IConnProperties targetConnection, IDatabaseProject databaseProject, IEnumerable<Migration> baseline, out DeployType buildTypeRequired) {

            var databaseProjectSettings = databaseProject.Settings;

            var allMigrationsList = allMigrations.ToList();

            var targetConn = targetConnection;
            var projectMigrations = allMigrationsList;

            // With a baseline, only migrations whose ID appears in it are considered. An empty
            // baseline leaves none, and null keeps all.
            if (baseline != null) {
                var baselineMigrationsById = new HashSet<Guid>(baseline.Select(o=>o.MigrationId));
                projectMigrations = allMigrationsList.Where(o => baselineMigrationsById.Contains(o.MigrationId)).ToList();
            }

            var projectMigrationsLength = projectMigrations.Count;

            // The checks run in order: a missing database first, then a missing or empty log, then
            // comparison with the log rows.
            if (!targetConn.DoesDatabaseExist()) {
                Log.Debug(targetConn.DatabaseName + ": A full build/deploy of the database will be required as the database does not yet exist. ProjectCount: " + projectMigrationsLength.ToString());
                buildTypeRequired = DeployType.CreateNewDatabase;
                return projectMigrations;
            }

            // Target database exists, but has migration log is not been applied yet
            // Migration Log is empty
            if (!targetConn.DoesMigrationTableExist(databaseProjectSettings.MigrationLogSchemaName, databaseProjectSettings.MigrationLogTableName) || targetConn.IsMigrationLogEmpty(databaseProjectSettings.MigrationLogSchemaName, databaseProjectSettings.MigrationLogTableName)) {          
                // Objects in target DB are more than just migration log table
                if (projectMigrations.Count > 0 && targetConn.HasAtLeastOneUserObject(databaseProjectSettings.MigrationLogTableName)) {
  
                    // The log is missing or empty but other user objects exist, so the existing
                    // schema is baselined and every considered migration is returned.
                    var logMessage = targetConn.DatabaseName +
                        ": A baseline build/deploy of the existing database will be required as the MigrationLog table doesn't exist and there are unapplied migrations. ProjectCount: ";
                    Log.Debug(logMessage + projectMigrationsLength);

                    buildTypeRequired = DeployType.BaselineExistingDatabase;
                    return projectMigrations;
                } 
                
                // Migration Log is empty & No other project objects - then we have nothing to build at all. 
                // Note: this implies we can publish a blank database and then build as normal from then on. 
                                
                if (projectMigrations.Count == 0) {
                    var logMessage = targetConn.DatabaseName +
                        ": No build is required because only the MigrationLog table is pending deployment. ProjectCount: ";
                    Log.Debug(logMessage + projectMigrationsLength);
                    buildTypeRequired = DeployType.None; 
                    return projectMigrations;
                }
            }
            
            // things have been deployed, but some things may be outstanding
            using (var context = new RenbeDorLinqToMigrationsDataContext(targetConn.ConnectionString)) {
                // Also reached with a missing or empty log when migrations exist but there are no
                // other user objects. Nothing then counts as applied, so all migrations come back
                // as BuildOnly.
                var appliedDBMigrations = MigrationLogHelpers.GetAppliedMigrations(targetConn, databaseProject.Settings, context).ToList();
                var appliedDBMigrationsLength = appliedDBMigrations.Count;
                // Used only for the count in the log message.
                var baselineMigrations = ProjectBaselineHelpers.GetProjectBaselineForTarget(projectMigrations, appliedDBMigrations).ToList();

                var appliedMigrations = MigrationLogHelpers.GetAppliedMigrations(projectMigrations, appliedDBMigrations);
                string logInfo = $"ProjectBaselineCount: {baselineMigrations.Count}, TargetAppliedCount: {appliedDBMigrationsLength}, ProjectCount: {projectMigrationsLength}, ProjectAppliedCount: {appliedMigrations.Count}";               

                // If we need to build more stuff ..
                if (!(appliedMigrations.Count == projectMigrationsLength)) {
                    Log.Debug(targetConn.DatabaseName + ": An incremental build/deploy of the database will be required as there are unapplied migrations. " + logInfo);
                    buildTypeRequired = DeployType.BuildOnly;
                    // Except yields distinct items in projectMigrations order, using Migration's
                    // equality.
                    var unappliedMigrations = projectMigrations.Except(appliedMigrations).ToList();
                    return unappliedMigrations;
                } else {
                    Log.Debug(targetConn.DatabaseName + string.Format(": No build is required as all migrations have been applied. " + logInfo));
                }
            }

            // Everything's good. There's no need for deployment.
            buildTypeRequired = DeployType.None;
            return new List<Migration>(); 
            
        }       
    }
}

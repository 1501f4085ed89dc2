using System;
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Connections;
using RenbeDor.Entities;
using System.Data.SqlClient;
using RenbeDor.Properties;

namespace RenbeDor.Migrations
{
    /// <summary>
    /// Compares project migrations with the rows of the migration log table in the target database.
    /// </summary>
    public static class MigrationLogHelpers
    {
        /// <summary>
        /// Gets the migrations that have been applied.
        /// </summary>
        /// <param name="connProperties">Connection properties.</param>
        /// <param name="databaseProjectSettings">The database project settings.</param>
        /// <param name="context">Data context for migrations.</param>
        /// <returns>List of migraitons that have been applied.</returns>
        public static IEnumerable<__MigrationLog> GetAppliedMigrations(
            IConnProperties connProperties,
            DatabaseProjectSettings databaseProjectSettings, 
            RenbeDorLinqToMigrationsDataContext context)
        {        
            // No database or no log table means nothing has been applied, and no query is run.
            if (!connProperties.DoesDatabaseExist() ||
                !connProperties.DoesMigrationTableExist(databaseProjectSettings.MigrationLogSchemaName, databaseProjectSettings.MigrationLogTableName))
            {
                return new List<__MigrationLog>();
            }
           
            return context.ExecuteQuery<__MigrationLog>(
                string.Format(
                    Properties.Resources.SqlSelectAppliedMigrations, 
                    databaseProjectSettings.MigrationLogSchemaName, 
                    databaseProjectSettings.MigrationLogTableName)).ToList();
        }

        /// <summary>
        /// Gets the migration that has been applied to a target database.
        /// </summary>
        /// <param name="migr">Migration record.</param>
        /// <param name="targetConn">Connection.</param>
        /// <param name="databaseProjectSettings">Migration log.</param>
        /// <returns>The applied migration record, or null if the migration has not been applied.</returns>
        public static __MigrationLog GetAppliedMigration(Migration migr, IConnProperties targetConn, DatabaseProjectSettings databaseProjectSettings) {
            __MigrationLog result;

            // We have to use different checks for Deployonce as the checksum is only
            // appropriate for Deploychanges migrations.
            using (var context = new RenbeDorLinqToMigrationsDataContext(targetConn.ConnectionString)) {
                // DeployOnce matches on ID alone. DeployChanges also needs the same checksum,
                // ignoring case, so an edited DeployChanges script yields null and counts as not
                // applied. When several rows share one ID, the first returned row wins.
                result = GetAppliedMigrations(targetConn, databaseProjectSettings, context).FirstOrDefault(
                    x => x.migration_id == migr.MigrationId && (migr.MigrationType != MigrationType.DeployChanges || x.script_checksum.Equals(migr.Checksum, StringComparison.InvariantCultureIgnoreCase)
                    ));

                WasMigrationDeployed(result);
            }

            return result;
        }

        /// <summary>
        /// Gets details of migrations in the project that have been applied to target database.
        /// </summary>
        /// <param name="projectMigrations">All migrations defined in the project.</param>
        /// <param name="appliedDBMigrations">Details of migrations in the MigrationLog table of the target database.</param>
        /// <returns>Migrations within the project that have been applied to the target database.</returns>
        public static IList<Migration> GetAppliedMigrations(IList<Migration> projectMigrations, IEnumerable<__MigrationLog> appliedDBMigrations)
        {
            var sourceMigrations = new List<Migration>();
            // ToDictionary throws ArgumentException if the log holds two rows with the same
            // migration_id. Checksums are lowercased here and on the project side, so the
            // comparison ignores case.
            var appliedDBMigrationsDictionary = appliedDBMigrations.ToDictionary(o => o.migration_id, o => o.script_checksum.ToLowerInvariant());

            foreach (var migration in projectMigrations)
            {
                switch (migration.MigrationType)
                {
                    // A DeployChanges migration counts as applied only while its checksum matches
                    // the logged one.
                    case MigrationType.DeployChanges:
                        string databaseChecksum;
                        if (appliedDBMigrationsDictionary.TryGetValue(migration.MigrationId, out databaseChecksum) &&
                            databaseChecksum == migration.Checksum.ToLowerInvariant())
                        {
                            sourceMigrations.Add(migration);
                        }
                        break;

                    // Other types count as applied by ID alone. Edits made after deployment are
                    // found by GetModifiedDeployOnceMigrations instead.
                    default:
                        if (appliedDBMigrationsDictionary.ContainsKey(migration.MigrationId))
                        {
                            sourceMigrations.Add(migration);
                        }
                        break;
                }
            }
            return sourceMigrations;
        }

        /// <summary>
        /// Returns true if a migration has been imported.
        /// </summary>
        /// <param name="appliedMigr">Migration log record.</param>
        /// <returns>Indication of whether the migration has been imported.</returns>
        public static bool WasMigrationImported(__MigrationLog appliedMigr) {
            // A null record means the migration was never applied, so it is neither imported nor
            // deployed.
            if (appliedMigr == null)
                return false;

            try {
                // Imported and Deployed are separate states: a row marked Imported returns false
                // from WasMigrationDeployed.
                return appliedMigr.deployed == (int)MigrationDeployState.Imported;
            }
            catch { // We assume migration has been deployed for DeployOnce scripts (previous version didn't record "deployed" flag for DeployOnce)
                return false;
            }
        }

        /// <summary>
        /// Returns true if a migration has been deployed.
        /// </summary>
        /// <param name="appliedMigr">Migration log record.</param>
        /// <returns>Indication of whether the migration has been deployed.</returns>
        public static bool WasMigrationDeployed(__MigrationLog appliedMigr) {
            if (appliedMigr == null)
                return false;

            try {
                return appliedMigr.deployed == (int)MigrationDeployState.Deployed;
            }
            catch {
                return true;
            }
        }

        /// <summary>
        /// Gets details of migrations in the project that have been deployed to target database.
        /// </summary>
        /// <param name="databaseProject">Relevant database project.</param>
        /// <param name="targetConn">Target database connection to be used.</param>
        /// <returns>Migrations within the project that have been deployed to the target database.</returns> 
        public static IDictionary<Guid,string> GetMigrationVersions(IDatabaseProject databaseProject, IConnProperties targetConn)
        {
            // Checksums are returned as stored, not lowercased, and duplicate IDs throw. The rows
            // are already materialized, so the dictionary does not depend on the disposed context.
            using (var context = new RenbeDorLinqToMigrationsDataContext(targetConn.ConnectionString)) {
                IEnumerable<__MigrationLog> appliedMigrations = GetAppliedMigrations(targetConn, databaseProject.Settings, context);
                return appliedMigrations.ToDictionary(o => o.migration_id, o => o.script_checksum);
            }
        }

        /// <summary>
        /// Gets (DeployOnce) migrations in the project whose checksums have changed (while target db was not updated).
        /// </summary>
        /// <param name="databaseProject">Relevant database project.</param>
        /// <param name="targetConn">Target database connection to be used.</param>
        /// <returns>Migrations within the project that have been changed and not updated in the target database.</returns> 
        public static IList<Migration> GetModifiedDeployOnceMigrations(IDatabaseProject databaseProject, IConnProperties targetConn) {
            var migrationsModified = new List<Migration>();

            using (var context = new RenbeDorLinqToMigrationsDataContext(targetConn.ConnectionString)) {
                // Read once; each DeployOnce migration then scans this list by ID.
                var appliedMigrations = GetAppliedMigrations(targetConn, databaseProject.Settings, context).ToList();
                var deployOnceProjectMigrations = databaseProject.Migrations.Where(x => x.MigrationType == MigrationType.DeployOnce);

                foreach (var migration in deployOnceProjectMigrations) {
                    var appliedMigration = appliedMigrations.FirstOrDefault(x => x.migration_id == migration.MigrationId);
                    // Migrations with no log row are unapplied rather than modified, and are left
                    // out.
                    if (appliedMigration != null && migration.GetIsModifiedSinceDeployment(appliedMigration)){
                        migrationsModified.Add(migration);
                    }
                }    
            }

            return migrationsModified;
        }
    }
}

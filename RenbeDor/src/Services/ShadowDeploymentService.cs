/*
 * Brings the Shadow database up to date with the project's migrations. It asks for a deploy type
 * and stops when that type is None. Non-BuildOnly deploys are refused on Azure. For
 * drop-and-rebuild types it resets the database, backing it up first when configured. It then
 * loads the migrations, generates a patch script into a temp file, runs it, and deletes the file.
 * A DeploymentException is rewrapped with the server and database name, reported through the
 * project's error event, and rethrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Utilities;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Events;
using RenbeDor.Migrations;
using RenbeDor.ProgressReporting;
using RenbeDor.Properties;
using RenbeDor.Baseline;

namespace RenbeDor.Services
{
    public static class ShadowDeploymentService
    {
        public static DeployType DeployShadowDatabase(IDatabaseProject databaseProject, ProgressReporter progressHandler,
            TaskLoggingHelper logger, IEnumerable<Migration> baseline = null)
        {
            try
            {
                DeployType deployType = ShadowDeployTypeProvider.GetDeployTypeForShadow(databaseProject, baseline);

                if (deployType == DeployType.None)
                {
                    return deployType;
                }

                progressHandler.CurrentStage = ProgressStage.EnsuringShadowDatabaseUpdated;
                // Only BuildOnly is allowed against an Azure Shadow database; any other non-None
                // type throws before anything is dropped.
                if (deployType != DeployType.BuildOnly && databaseProject.ShadowDatabaseProperties.IsAzure())
                {
                    throw new DeploymentException(Resources.ShadowNotSupportedOnAzureMessage, null);
                }

                if (deployType == DeployType.DropAndRebuild  || deployType == DeployType.DropAndRebuildForDbChanges)
                {
                    // A backup needs the backup option on, a non-LocalDb instance, and skip not in
                    // force. Skip applies only when the skip option is set and the instance is
                    // local. For example, backup on with a remote, non-LocalDb server gives a
                    // backup.
                    bool skipBackupAlltogeter = databaseProject.Settings.BuildOptionSkipLocalSqlBackup && databaseProject.ShadowDatabaseProperties.IsALocalInstance;
                    bool doSqlBackup = databaseProject.Settings.BuildOptionBackupShadowDatabase && !databaseProject.ShadowDatabaseProperties.IsSqlLocalDb && !skipBackupAlltogeter; // SqlLocalDb backups disabled until we support them
                    if (doSqlBackup)
                    {
                        progressHandler.CurrentStatus = "Backing-up Shadow database... (Specify BuildOptionBackupShadowDatabase=False to skip this step)";
                    }
                    else
                    {
                        progressHandler.CurrentStatus = "Resetting Shadow database...";
                    }
                    _drop(databaseProject.ShadowDatabaseProperties, doSqlBackup);
                }

                progressHandler.CurrentStatus = "Building Shadow deployment script...";
                DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject);

                // GetTempFileName creates the empty file on disk, so a file exists even if script
                // generation below is skipped.
                FileInfo deploymentScript = new FileInfo(Path.GetTempFileName());
                try
                {
                    // A null logger always allows generation. With a logger that has logged
                    // errors, generation is skipped but the execute call below still runs.
                    if (logger == null || !logger.HasLoggedErrors)
                    {
                        DeployType parentDeploymentType;
                        // The out deploy type from the unapplied-migration lookup decides which
                        // baseline migrations are included.
                        List<Migration> migrationsForProject = UnappliedMigrationProvider.GetUnappliedMigrations(
                            databaseProject.Migrations, databaseProject.ShadowDatabaseProperties, databaseProject, baseline,
                            out parentDeploymentType).ToList();
                        IList<Migration> baselineMigrationsForProject = BaselineMigrationProvider.GetBaselineMigrationList(databaseProject.Migrations, databaseProject, parentDeploymentType, databaseProject.ShadowDatabaseProperties);

                        GeneratePatchService.GeneratePatchScript(migrationsForProject, false, databaseProject, baselineMigrationsForProject,
                            databaseProject.ShadowDatabaseProperties.DatabaseName,
                            databaseProject.ShadowDatabaseProperties, false, true, true, deploymentScript);
                    }

                    // These branches only set the status text. DeployType.Incremental and every
                    // other remaining type get different messages.
                    if (deployType == DeployType.DropAndRebuild)
                    {
                        progressHandler.CurrentStatus = "Redeploying Shadow database to verify project changes...";
                    }
                    else if (deployType == DeployType.DropAndRebuildForDbChanges)
                    {
                        progressHandler.CurrentStatus = "Redeploying Shadow database to rollback recent changes...";
                    }
                    else if (deployType == DeployType.Incremental)
                    {
                        progressHandler.CurrentStatus = "Deploying Shadow database...";
                    }
                    else
                    {
                        progressHandler.CurrentStatus = "Incrementally deploying to Shadow database...";
                    }

                    SqlCmdExecutor.ExecuteSqlCmdScriptIfNoErrors(databaseProject, databaseProject.ShadowDatabaseProperties,
                        deploymentScript, logger: logger, cancellationToken: progressHandler.CancellationToken);
                }
                finally
                {
                    // The finally block removes the temp script whether execution succeeds or
                    // throws.
                    if (deploymentScript.Exists)
                    {
                        deploymentScript.Delete();
                    }

                }

                return deployType;
            }
            catch (DeploymentException dex)
            {
                string dbServerAndName = DatabaseStringHelpers.FormatDbServerAndName(databaseProject.ShadowDatabaseProperties);
                // The new message prefixes the Shadow server and name to the original message.
                // FullMessage and MigrationFileName are carried over, and the original exception
                // travels in the event args.
                var projEx = new DeploymentException("An error occurred while attempting to (re)build the Shadow database " + dbServerAndName + ". " + dex.Message, dex.FullMessage, dex.MigrationFileName);
                var errorArgs = new DeploymentErrorEventArgs(projEx.Message, dex);
                databaseProject.RaiseDeploymentError(errorArgs);
                throw projEx;
            }
        }

        /// <summary>
        /// The database is set read-write, then backed up if requested, then dropped, in that
        /// order.
        /// </summary>
        private static void _drop(IConnProperties targetConn, bool doBackupFirst = true)
        {
            targetConn.ExecuteSqlCmdScript(Resources.SetDatabaseReadWrite);
            if (doBackupFirst)
            {
                targetConn.ExecuteSqlCmdScript(Resources.BackupDatabase);
            }
            targetConn.ExecuteSqlCmdScript(Resources.DropDatabase);
        }
    }
}

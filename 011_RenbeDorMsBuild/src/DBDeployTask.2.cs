namespace RenbeDor.MsBuild
{
    using System;
    using RenbeDor.Connections;
    using RenbeDor.Filesystem;
    using RenbeDor.Scripts;
    using RenbeDor.TransactSql;
    using RenbeDor.Properties;
    using IO = System.IO;
    using Microsoft.Build.Framework;
    using Entities;

    public class DBDeployTask : RenbeDorTask
    {
        [Required]
        public string[] Scripts { get; set; }
        [Required]
        public string ConnectionString { get; set; }
        [Required]
        public string DeployScriptFile { get; set; }
        [Required]
        public string[] PropertiesFile { get; set; }

        /// <summary>
        /// Runs an already generated deploy script against the target database. Success requires no
        /// logged errors and no exception.
        /// </summary>
        protected override void Execute(out bool succeeded)
        {
            factory.Create("ms-build").RecordFurEvent("db-deploy.started");

            // Replaces the build wording set in the base constructor, so a cancelled deploy
            // reports the deploy-specific message.
            CancellationPendingMessage = Resources.DeployCancellationPendingMessage;

            // An empty default schema is passed through unchanged to script execution.
            var defaultSchemaName = "";

            IO.DirectoryInfo schemaObjectRootDir = SchemaObjectDirectoryProvider.GetSchemaObjectSubDir(ProjectFolder);
            var connProperties = new ConnProperties(ConnectionString, DatabaseName);

            LogMessage("Deploying \"" + DeployScriptFile + "\" to the [" + DatabaseName + "] database on [" +
                        connProperties.DatabaseServerDisplay + "]");

            // No shadow connection is passed because a deploy only runs a script against the
            // target and needs no shadow database.
            var databaseProject = DatabaseProjectFactory.CreateDatabaseProject(DatabaseName, schemaObjectRootDir, connProperties, null, SqlDSPProvider.GetSqlDSPFromSchemaProviderName(DatabaseSchemaProviderName), "");

            BuildSettingsMapper.MapMsBuildSettingsToProject(
                ProjectInstanceProvider.GetProjectInstance(BuildEngine), databaseProject.Settings);

            // The licence check comes after the project is built so that MSBuild settings are
            // already mapped. When access is denied, the result depends on whether errors were
            // logged, including the one logged just above.
            if (!Sentry.GrantsAccess())
            {
                LogError("To enable RenbeDor, follow the instructions in the RenbeDor window.");
                succeeded = !Log.HasLoggedErrors;
                return;
            }

            try
            {
                LogVerbose("Executing script");
                // A fresh default token can never be signalled, so cancellation here works only
                // through the base class aborting the worker thread.
                SqlCmdExecutor.ExecuteSqlCmdScriptIfNoErrors(databaseProject, databaseProject.SandboxDatabaseProperties, new IO.FileInfo(DeployScriptFile), defaultSchemaName, Log, new System.Threading.CancellationToken());

                // Script errors are reported through the log, not thrown, so the log must be
                // checked even when no exception occurred.
                if (Log.HasLoggedErrors)
                {
                    succeeded = false;
                    return;
                }
            }
            catch (Exception e)
            {
                LogError(string.Format("An error occurred while attempting to deploy the patch deployment script: {0}", e.Message));
                succeeded = false;
                return;
            }

            succeeded = true;
        }
    }
}

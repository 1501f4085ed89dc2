/*
 * MSBuild task that deploys a prepared deployment script and snapshot package to a target
 * database. It resolves the target connection string from project properties and task parameters,
 * stores it back on the task, then loads the database project against that target and hands
 * everything to the shared runner. Unlike the other tasks shown, it creates a cancellation token
 * source, so a cancel request signals the token passed to the performer instead of aborting the
 * worker thread.
 */
using System.Threading;

using Microsoft.Build.Framework;

using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;


namespace RenbeDor.MsBuild
{
    public class DbDeployTask : RenbeDorTask<DeployTaskRequest, ZalriLio.Versioning.Core.BuildExecution.TaskResult>
    {
        public DbDeployTask()
        {
            CancellationPendingMessage = Properties.Resources.DeployCancellationPendingMessage;
            // With a token source present, the base class's PerformCancellation cancels the token
            // rather than aborting the thread, and the base disposes the source when the run ends.
            CancellationTokenSrc = new System.Threading.CancellationTokenSource();
        }

        [Required]
        public string DeployScriptFile { get; set; }

        [Required]
        public string SnapshotPackagePath { get; set; }

        public string TargetServer { get; set; }

        public string TargetUserName { get; set; }

        public string TargetPassword { get; set; }

        public string TargetConnectionString { get; set; }

        protected override DeployTaskRequest CreateTaskRequest()
        {
            var projectInstance = ProjectInstanceProvider.GetProjectInstance(BuildEngine);
            var projectPropertyRetriever = new ProjectPropertyRetriever(x => projectInstance.GetProperty(x)?.EvaluatedValue);

            var targetParameters =
                new DatabaseConnectionParameters(TargetServer, DatabaseName, TargetUserName, TargetPassword,
                    TargetConnectionString);
            // Stored back on the task because CreateDatabaseProject reads the property, not a
            // local.
            TargetConnectionString = ConnectionDetailsProvider.GetTargetConnectionString(projectPropertyRetriever, targetParameters);

            // A missing target is reported as an error through the build output; the request below
            // is still built with the empty connection string.
            if (string.IsNullOrEmpty(TargetConnectionString))
            {
                BuildOutput.Error("Cannot deploy database: a value for the TargetServer or TargetConnectionString property was not provided.");
            }

            return new DeployTaskRequest
            {
                ProjectFolder = ProjectFolder,
                DatabaseName = DatabaseName,
                DeployScriptFile = DeployScriptFile,
                DatabaseProject = CreateDatabaseProject(projectInstance),
                SnapshotPackagePath = SnapshotPackagePath,
                ConnectionString = TargetConnectionString
            };
        }

        protected override void RecordPfurEvents()
        {
            FurReporter.RecordFurEvent("db-deploy.started");
        }

        private IDatabaseProject CreateDatabaseProject(Microsoft.Build.Execution.ProjectInstance projectInstance)
        {
            // Connection details come from the resolved target string and DatabaseName; the shadow
            // argument to the provider is null.
            DatabaseConnectionInfo connectionInfo = DatabaseConnectionInfoFactory.GetConnectionProperties(TargetConnectionString, DatabaseName);
            return DatabaseProjectProvider.CreateDatabaseProject(ProjectFolder, connectionInfo, null, projectInstance);
        }
        protected override void SetTaskOutput(ZalriLio.Versioning.Core.BuildExecution.TaskResult result) { }
    }
}

/*
 * MSBuild task that builds a clean request for the shared runner. It resolves the shadow database
 * name and shadow connection string from project properties and task parameters, writes both back
 * onto the task, and sends them with settings loaded straight from the project instance and no
 * database project. It exposes no outputs and records one analytics event before the performer
 * runs.
 */
using Microsoft.Build.Execution;

using ZalriLio.Versioning.Core.BuildExecution.Cleaning;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;


namespace RenbeDor.MsBuild
{
    public class DbCleanTask : RenbeDorTask<CleanTaskRequest, ZalriLio.Versioning.Core.BuildExecution.TaskResult>
    {
        public DbCleanTask()
        {
            // Replaces the default build cancellation message, which the base constructor has
            // already set by the time this runs.
            CancellationPendingMessage = Properties.Resources.CleanCancellationPendingMessage;
        }

        public string ShadowConnectionString { get; set; }

        public string ShadowDatabase { get; set; }

        public string ShadowServer { get; set; }

        public string ShadowUserName { get; set; }

        public string ShadowPassword { get; set; }

        public string TargetServer { get; set; }

        public string TargetUserName { get; set; }

        public string TargetPassword { get; set; }

        public string TargetConnectionString { get; set; }

        protected override CleanTaskRequest CreateTaskRequest()
        {
            var projectInstance = ProjectInstanceProvider.GetProjectInstance(BuildEngine);
            var projectPropertyRetriever = new ProjectPropertyRetriever(x => projectInstance.GetProperty(x)?.EvaluatedValue);

            // Any ShadowDatabase passed by the caller is replaced by the name resolved from
            // project properties before the connection parameters are built.
            ShadowDatabase = ConnectionDetailsProvider.GetShadowDatabaseName(projectPropertyRetriever);
            var shadowParameters =
                new DatabaseConnectionParameters(ShadowServer, ShadowDatabase, ShadowUserName, ShadowPassword,
                    ShadowConnectionString);

            // Target details use DatabaseName from the base task and are only passed to the shadow
            // connection string resolver.
            var targetParameters =
                new DatabaseConnectionParameters(TargetServer, DatabaseName, TargetUserName, TargetPassword,
                    TargetConnectionString);

            ShadowConnectionString =
                ConnectionDetailsProvider.GetShadowConnectionString(projectPropertyRetriever, shadowParameters, targetParameters);

            // Unlike build, no database project is loaded; the request carries settings read
            // directly from the project instance instead.
            return new CleanTaskRequest
            {
                ProjectFolder = ProjectFolder,
                DatabaseName = DatabaseName,
                DatabaseProject = null,
                ShadowConnectionString = ShadowConnectionString,
                ShadowDatabase = ShadowDatabase,
                Settings = MsBuildSettingsLoader.LoadSettings(projectInstance)
            };
        }

        /// <summary>
        /// Clean returns nothing to MSBuild, so the result is ignored.
        /// </summary>
        protected override void SetTaskOutput(ZalriLio.Versioning.Core.BuildExecution.TaskResult result) {}

        protected override void RecordPfurEvents()
        {
            FurReporter.RecordFurEvent("db-clean.started");
        }
    }
}

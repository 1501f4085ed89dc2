/*
 * MSBuild task that builds a patch request against a target database. It resolves the target
 * connection string from project properties and task parameters, loads the database project
 * against that target with the package version set, and passes report, drift and preview options
 * through to the shared runner. After the performer returns, SetTaskOutput exposes the
 * intermediate files written and whether a database create is still pending. No cancellation token
 * source is created, so cancelling falls back to aborting the worker thread in the base class.
 */
using System.Linq;

using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

using ZalriLio.Versioning.Core.BuildExecution.Patching;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;

namespace RenbeDor.MsBuild
{
    public class DbPatchTask : RenbeDorTask<PatchTaskRequest, PatchTaskResult>
    {
        [Required] public string OutputDirectory { get; set; }
        [Required] public string PatchScriptName { get; set; }
        public string TargetServer { get; set; }
        public string TargetUserName { get; set; }
        public string TargetPassword { get; set; }
        public string TargetConnectionString { get; set; }
        public bool SkipDriftAnalysis { get; set; }
        public bool SkipDeployPreview { get; set; }
        public string DriftSyncScriptFileName { get; set; }
        public string DeployPreviewReportFileName { get; set; }
        public string DeployPreviewSummaryFileName { get; set; }
        public string OctoPackNuSpecFilePath { get; set; }
        public string DriftReportFileName { get; set; }
        /// <summary>
        /// Defaults to true, so the flag reaches the request as on unless the project sets it to
        /// false.
        /// </summary>
        public bool IntegrateWithSqlMonitor { get; set; } = true;
        public string ReportStyle { get; set; }

        /// <summary>
        /// Both outputs are assigned only in SetTaskOutput from the performer's result.
        /// </summary>
        [Output] public bool DatabaseCreatePending { get; set; }
        [Output] public ITaskItem[] IntermediateFileWrites { get; set; }
        /// <summary>
        /// Plain inputs with no Output attribute; they are only read when building the request and
        /// the database project.
        /// </summary>
        public string SnapshotPackagePath { get; set; }
        public string DatabasePackageVersion { get; set; }

        protected override PatchTaskRequest CreateTaskRequest()
        {
            var projectInstance = ProjectInstanceProvider.GetProjectInstance(BuildEngine);
            var projectPropertyRetriever = new ProjectPropertyRetriever(x => projectInstance.GetProperty(x)?.EvaluatedValue);

            var targetParameters =
                new DatabaseConnectionParameters(TargetServer, DatabaseName, TargetUserName, TargetPassword,
                    TargetConnectionString);
            // Stored back on the task because CreateDatabaseProject, called from the initializer
            // below, reads the property rather than a local.
            TargetConnectionString = ConnectionDetailsProvider.GetTargetConnectionString(projectPropertyRetriever, targetParameters);

            // No check is made here for an empty target connection string; whatever was resolved
            // is passed on as is.
            return new PatchTaskRequest
            {
                ProjectFolder = ProjectFolder,
                ReportStyle = ReportStyle,
                ConnectionString = TargetConnectionString,
                DatabaseName = DatabaseName,
                DatabaseProject = CreateDatabaseProject(projectInstance),
                SnapshotPackagePath = SnapshotPackagePath,
                DatabasePackageVersion = DatabasePackageVersion,
                OutputDirectory = OutputDirectory,
                PatchScriptName = PatchScriptName,
                SkipDeployPreview = SkipDeployPreview,
                SkipDriftAnalysis = SkipDriftAnalysis,
                DeployPreviewReportFileName = DeployPreviewReportFileName,
                DeployPreviewSummaryFileName = DeployPreviewSummaryFileName,
                DriftReportFileName = DriftReportFileName,
                DriftSyncScriptFileName = DriftSyncScriptFileName,
                OctoPackNuSpecFilePath = OctoPackNuSpecFilePath,
                IntegrateWithSqlMonitor = IntegrateWithSqlMonitor
            };
        }

        protected override void SetTaskOutput(PatchTaskResult result)
        {
            // Each path becomes one task item with that path as its item spec; an empty list
            // yields an empty array.
            IntermediateFileWrites = result.IntermediateFileWrites.Select(x => new TaskItem(x)).ToArray();
            DatabaseCreatePending = result.DatabaseCreatePending;
        }

        protected override void RecordPfurEvents()
        {
            FurReporter.RecordFurEvent("db-patch.started");
        }

        private IDatabaseProject CreateDatabaseProject(ProjectInstance projectInstance)
        {
            // Connection details come from the resolved target string and DatabaseName; the shadow
            // argument is null, as in the deploy task.
            DatabaseConnectionInfo connectionInfo = DatabaseConnectionInfoFactory.GetConnectionProperties(TargetConnectionString, DatabaseName);
            var databaseProject = DatabaseProjectProvider.CreateDatabaseProject(ProjectFolder, connectionInfo, null, projectInstance);
            // The package version is set on the project settings here as well as being sent
            // separately on the request.
            databaseProject.Settings.DatabasePackageVersion = DatabasePackageVersion;

            return databaseProject;
        }
    }
}

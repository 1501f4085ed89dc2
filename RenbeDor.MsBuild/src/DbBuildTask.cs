/*
 * MSBuild task that gathers a database project's build inputs into a request for the shared task
 * runner and copies the runner's result back into output properties. CreateTaskRequest first
 * rejects projects that still define the retired migration log table or view properties. It then
 * resolves the shadow database name and shadow connection string from project properties and task
 * parameters, and writes both back onto the task so later steps read the resolved values.
 * CreateDatabaseProject opens a shadow connection only when both values are present, loads the
 * project and checks that the Scripts items match the project's files. SetTaskOutput turns the
 * result's file lists into task items.
 */
using System;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ZalriLio.Versioning.Core.BuildExecution.Building;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;

namespace RenbeDor.MsBuild
{
    public class DbBuildTask : RenbeDorTask<BuildTaskRequest, BuildTaskResult>
    {
        [Required] public string[] Scripts { get; set; }
        [Required] public string OutputDirectory { get; set; }
        [Required] public string DeploymentScriptName { get; set; }
        [Required] public string SnapshotPackageName { get; set; }
        [Required] public bool GenerateCreateScript { get; set; }
        public bool GenerateOctopusNuPkg { get; set; }
        public string OctoPackNuSpecFilePath { get; set; }
        public string ShadowServer { get; set; }
        public string ShadowDatabase { get; set; }
        public string ShadowUserName { get; set; }
        public string ShadowPassword { get; set; }
        public string ShadowConnectionString { get; set; }
        public string TargetServer { get; set; }
        public string TargetUserName { get; set; }
        public string TargetPassword { get; set; }
        public string TargetConnectionString { get; set; }
        public bool ShowDacPacDeprecatedWarning { get; set; }
        /// <summary>
        /// Defaults to true, so the flag reaches the request as on unless the project sets it to
        /// false.
        /// </summary>
        public bool IntegrateWithSqlMonitor { get; set; } = true;
        public string DatabasePackageVersion { get; set; }

        /// <summary>
        /// These three outputs are assigned only in SetTaskOutput, after the performer has returned
        /// a result.
        /// </summary>
        [Output] public ITaskItem[] IntermediateFileWrites { get; set; }
        [Output] public ITaskItem[] OutputFileWrites { get; set; }
        [Output] public string SqlCmdExeArgumentsWithValues { get; set; }

        protected override BuildTaskRequest CreateTaskRequest()
        {
            var projectInstance = ProjectInstanceProvider.GetProjectInstance(BuildEngine);
            // Runs first, so a project with unsupported migration log properties fails before any
            // connection details are resolved or any project is loaded.
            ValidateProjectSettings(projectInstance);

            // Property lookup through the null-conditional access yields null for a property the
            // project does not define, rather than throwing.
            var projectPropertyRetriever = new ProjectPropertyRetriever(x => projectInstance.GetProperty(x)?.EvaluatedValue);

            // Any ShadowDatabase passed in by the caller is replaced by the name resolved from
            // project properties; InitializeShadowConnection later reads this property, not a
            // local.
            ShadowDatabase = ConnectionDetailsProvider.GetShadowDatabaseName(projectPropertyRetriever);
            var shadowParameters =
               new DatabaseConnectionParameters(ShadowServer, ShadowDatabase, ShadowUserName, ShadowPassword,
                   ShadowConnectionString);

            // Target details are built alongside the shadow ones because the shadow connection
            // string resolver below takes both sets of parameters.
            var targetParameters =
                new DatabaseConnectionParameters(TargetServer, DatabaseName, TargetUserName, TargetPassword,
                    TargetConnectionString);

            // Stored back on the task because InitializeShadowConnection, reached through
            // CreateDatabaseProject in the initializer below, reads the property.
            ShadowConnectionString =
                ConnectionDetailsProvider.GetShadowConnectionString(projectPropertyRetriever, shadowParameters, targetParameters);

            // An empty result only produces an informational tip; the build continues and the
            // project is loaded with no shadow connection.
            if (string.IsNullOrEmpty(ShadowConnectionString))
            {
                BuildOutput.Info(
                    "**Tip: To enable full verification of your database project, pass in values for the TargetServer and ShadowServer properties.\r\nThis will build or rebuild a separate copy of your database, validating the order and content of all scripts. It will also produce a deployment preview script and report.\r\nFor more information see this article on RenbeDor Continuous Integration: https://help.example/continuous-integration");
            }

            // CreateDatabaseProject runs inside this initializer, so the script inclusion check
            // happens while the request is being built and a failure there stops the request from
            // being returned.
            return new BuildTaskRequest
            {
                ProjectFolder = ProjectFolder,
                DatabaseProject = CreateDatabaseProject(projectInstance),
                ShowDacPacDeprecatedWarning = ShowDacPacDeprecatedWarning,
                DeploymentScriptName = DeploymentScriptName,
                SnapshotPackageName = SnapshotPackageName,
                Scripts = Scripts,
                GenerateCreateScript = GenerateCreateScript,
                OutputDirectory = OutputDirectory,
                DatabasePackageVersion = DatabasePackageVersion,
                DatabaseName = DatabaseName,
                ShadowConnectionString = ShadowConnectionString,
                GenerateOctopusNuPkg = GenerateOctopusNuPkg,
                OctoPackNuSpecFilePath = OctoPackNuSpecFilePath,
                ShadowDatabase = ShadowDatabase,
                IntegrateWithSqlMonitor = IntegrateWithSqlMonitor
            };
        }

        protected override void SetTaskOutput(BuildTaskResult result)
        {
            // Each path becomes one task item whose item spec is that path, so a result listing
            // two files yields an array of two items in the same order.
            IntermediateFileWrites = result.IntermediateFileWrites.Select(x => new TaskItem(x)).ToArray();
            OutputFileWrites = result.OutputFileWrites.Select(x => new TaskItem(x)).ToArray();
            SqlCmdExeArgumentsWithValues = result.SqlCmdExeArgumentsWithValues;
        }

        protected override void RecordPfurEvents()
        {
            FurReporter.RecordFurEvent("db-build.started");
            FurReporter.RecordPurEvent(RenbeDor.Analytics.PurEvent.BuildStarted);
        }

        /// <summary>
        /// Loads the project with no target connection and, when available, a shadow connection;
        /// the package version is copied onto the settings before the file system view is built
        /// from them.
        /// </summary>
        private IDatabaseProject CreateDatabaseProject(Microsoft.Build.Execution.ProjectInstance projectInstance)
        {
            var shadowConnectionInfo = InitializeShadowConnection();
            var databaseProject = DatabaseProjectProvider.CreateDatabaseProject(ProjectFolder, null,
                shadowConnectionInfo, projectInstance);
            databaseProject.Settings.DatabasePackageVersion = DatabasePackageVersion;

            var fileSystemInfo = new ZalriLio.Versioning.Engine.Api.Filesystem.ProjectFileSystemInfo(
                databaseProject.ProjectRootFolder.FullName, databaseProject.Settings);
            VerifyProjectScripts(fileSystemInfo);

            return databaseProject;
        }

        private DatabaseConnectionInfo InitializeShadowConnection()
        {
            // Both the connection string and the database name are needed; if either is null or
            // empty the method returns null and the project is loaded without a shadow connection.
            if (string.IsNullOrEmpty(ShadowConnectionString) || string.IsNullOrEmpty(ShadowDatabase)) { return null; }

            return DatabaseConnectionInfoFactory.GetConnectionProperties(ShadowConnectionString, ShadowDatabase);
        }

        private void ValidateProjectSettings(Microsoft.Build.Execution.ProjectInstance projectInstance)
        {
            var migrationLogTableName = projectInstance.GetProperty("MigrationLogTableName");
            var migrationLogViewName = projectInstance.GetProperty("MigrationLogViewName");

            // Either property alone is enough to reject the project; their values are never
            // inspected, only whether they are defined.
            if (migrationLogTableName != null || migrationLogViewName != null)
            {
                throw new NotSupportedException(@"Customising the RenbeDor migration log table and view is no longer supported.
                    Please remove the MigrationLogTableName and MigrationLogViewName properties from the
                    sqlproj and use the MigrationLogSchemaName property instead. For further help migrating
                    to using the MigrationLogSchemaName property, see https://help.example/customising-migr-log-name");
            }
        }

        private void VerifyProjectScripts(ZalriLio.Versioning.Engine.Api.Filesystem.ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Compares the Scripts items passed in by MSBuild with the project's file system view,
            // built from its root folder and settings.
            MigrationInclusionValidator.VerifyAllScriptFilesIncluded(Scripts, projectFileSystemInfo);
        }
    }
}

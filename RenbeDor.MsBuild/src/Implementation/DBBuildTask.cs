/*
 * Runs one MSBuild build of a database project, turning a DBBuildTaskRequest into a
 * DBBuildTaskResult. Execute prepares the output directory and script file and builds an
 * IDatabaseProject from the project folder and the MSBuild project's settings. It then either
 * writes a package deployment script (when a create script or Octopus package is asked for) or
 * verifies the listed scripts, and finally deploys to a shadow database when one is configured.
 * Failures travel through the shared logging wrapper: each stage checks HasLoggedErrors and leaves
 * through BuildFailed, which clears Succeeded on the single shared _result.
 */
namespace RenbeDor.MsBuild.Implementation
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;
    using RenbeDor.Scripts;
    using RenbeDor.Analytics;
    using RenbeDor.Services;
    using RenbeDor.Migrations;
    using RenbeDor.Connections;
    using RenbeDor.Entities;
    using RenbeDor.Licensing;
    using RenbeDor.TransactSql;
    using RenbeDor.Filesystem;
    using RenbeDor.ProgressReporting;
    using IO = System.IO;
    using System.Linq;

    public class DBBuildTask
    {
        private readonly IBuildEngine _buildEngine;
        private readonly ITaskLoggingHelperWrapper _log;
        private readonly IFurReporter _reporter;
        private readonly ISentry _sentry;
        private readonly DBBuildTaskRequest _dbBuildTaskRequest;
        /// <summary>
        /// The one result instance is filled in place and returned from every exit of Execute;
        /// Succeeded is set on each path just before returning.
        /// </summary>
        private readonly DBBuildTaskResult _result = new DBBuildTaskResult();
        public DBBuildTask(
            IBuildEngine buildEngine,
            ITaskLoggingHelperWrapper log,
            IFurReporterFactory reporter,
            ISentry sentry,
            DBBuildTaskRequest dbBuildTaskRequest
            )
        {
            _buildEngine = buildEngine;
            _log = log;
            // The reporter is created once under the "ms-build" name, and its events are recorded
            // at the start of each Execute call.
            _reporter = reporter.Create("ms-build");
            _sentry = sentry;
            _dbBuildTaskRequest = dbBuildTaskRequest;
        }

        public DBBuildTaskResult Execute()
        {
            _reporter.RecordFurEvent("db-build.started");
            _reporter.RecordPurEvent(PurEvent.BuildRequested);
            // The schema object subfolder of the project folder becomes the root directory handed
            // to the project factory below.
            IO.DirectoryInfo schemaObjectRootDir = SchemaObjectDirectoryProvider.GetSchemaObjectSubDir(_dbBuildTaskRequest.ProjectFolder);
            
            IO.DirectoryInfo outputDir = new IO.DirectoryInfo(_dbBuildTaskRequest.OutputDirectory);

            if (!outputDir.Exists) {
                _log.LogVerbose("Creating output directory");
                outputDir.Create();
            }

            // The script path is the output directory joined with DeploymentScriptName. Deleting
            // an existing file first means that if this run fails before writing, no script from
            // an earlier run remains at that path.
            IO.FileInfo outputFile = new IO.FileInfo(IO.Path.Combine(outputDir.FullName, _dbBuildTaskRequest.DeploymentScriptName));

            if (outputFile.Exists) {
                _log.LogVerbose("Removing existing output file");
                outputFile.Delete();
            }

            ConnProperties shadowConnProperties = null;
            // Shadow properties are built only when both the connection string and the database
            // name are non-empty; otherwise they stay null and the shadow deployment step is
            // skipped.
            if (!string.IsNullOrEmpty(_dbBuildTaskRequest.ShadowConnectionString) && !string.IsNullOrEmpty(_dbBuildTaskRequest.ShadowDatabase))
            {
                _log.LogVerbose("Creating shadow connection properties");
                shadowConnProperties = new ConnProperties(_dbBuildTaskRequest.ShadowConnectionString, _dbBuildTaskRequest.ShadowDatabase, DatabaseType.Shadow);
            }

            // Declared outside the try so the outer catch can report the project path; it stays
            // null if the factory throws, hence the null-conditional access there.
            IDatabaseProject databaseProject = null;

            try
            {
                _log.LogVerbose("Creating database project");
                databaseProject = DatabaseProjectFactory.CreateDatabaseProject(_dbBuildTaskRequest.DatabaseName, schemaObjectRootDir, null, shadowConnProperties, SqlDSPProvider.GetSqlDSPFromSchemaProviderName(_dbBuildTaskRequest.DatabaseSchemaProviderName), "");

                // MSBuild project properties must be copied into the settings before the baseline
                // check below reads them.
                BuildSettingsMapper.MapMsBuildSettingsToProject(ProjectInstanceProvider.GetProjectInstance(_buildEngine), databaseProject.Settings);
                databaseProject.Settings.DatabasePackageVersion = _dbBuildTaskRequest.DatabasePackageVersion;

							
                // Baselining all deploy-change migrations without the user having asked for a
                // baseline is rejected before any scripts are touched.
                if (databaseProject.Settings.BaselineAllDeployChangesMigrations && !databaseProject.Settings.HasUserAskedForBaseline)
                {
					return BuildFailed("Baseline configuration error: If you opt to baseline your programmable objects,\r\nyou must also baseline your incremental migrations. This can be configured within Project Settings.");
                }

                // The access check comes after project creation and settings mapping, so failures
                // in those steps are reported even when access would be denied.
                if (!_sentry.GrantsAccess())
                {
                    return BuildFailed("To enable RenbeDor, follow the instructions in the RenbeDor window.");
                }

                List<ITaskItem> intermediateFiles = new List<ITaskItem>();
                List<ITaskItem> outputFiles = new List<ITaskItem>();

                // Exactly one branch runs: script generation when a create script or Octopus
                // package is requested, otherwise verification of the Scripts list.
                if (_dbBuildTaskRequest.GenerateCreateScript || _dbBuildTaskRequest.GenerateOctopusNuPkg)
                {
                    _log.LogVerbose("Generating package deployment script");
                    // The script path is listed as an intermediate write before generation is
                    // attempted, but as an output only once generation returns without an
                    // exception.
                    intermediateFiles.Add(new TaskItem(outputFile.FullName));

                    try
                    {
                        _log.LogVerbose("Loading migrations into project");
                        DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, _log.Log);
                        // HasLoggedErrors covers everything logged so far, including errors the
                        // loader reported through _log.Log; BuildFailed(null) then adds no message
                        // because the error is already in the log.
                        if (!_log.HasLoggedErrors)
                        {
                            _log.LogVerbose("Generating package deployment script");
                            GeneratePackageService.GeneratePackageDeploymentScript(databaseProject, _dbBuildTaskRequest.DatabaseName, outputFile, _log.Log);
                        }
                        else
                        {
                            return BuildFailed(null);
                        }
                    }
                    catch (Exception e)
                    {
                        return BuildFailed(string.Format("An error occurred while attempting to generate a package deployment script: {0}", e.Message));
                    }

                    outputFiles.Add(new TaskItem(outputFile.FullName));
                }
                else
                {
                    try
                    {
                        // Each Scripts entry becomes a FileInfo, and the same list goes to both
                        // the loader and the verifier. A null Scripts array throws here and is
                        // reported through the catch below.
                        List<IO.FileInfo> scriptFiles = _dbBuildTaskRequest.Scripts.Select(item => new IO.FileInfo(item)).ToList();

                        _log.LogVerbose("Loading migrations into project");
                        DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, _log.Log, scriptFiles);
                        if (!_log.HasLoggedErrors)
                        {
                            _log.LogVerbose("Verifying project scripts");
                            VerifyService.VerifyProjectScripts(databaseProject, scriptFiles, _log.Log);
                        }
                        else
                        {
                            return BuildFailed(null);
                        }
                    }
                    catch (Exception e)
                    {
                        return BuildFailed(string.Format("An error occurred while attempting to verify project scripts: {0}", e.Message));
                    }
                }

                // Generation and verification report problems by logging rather than throwing, so
                // this check is what stops the build after them.
                if (_log.HasLoggedErrors)
                {
                    return BuildFailed(null);
                }

                // Shadow deployment is skipped only for Visual Studio builds that also set the
                // skip option; builds outside Visual Studio deploy whenever shadow properties
                // exist.
                bool skipShadowDeployVS = databaseProject.Settings.BuildingInsideVisualStudio && databaseProject.Settings.BuildOptionSkipShadowDeployVS;
                if (shadowConnProperties != null && !skipShadowDeployVS)
                {
                    _log.LogVerbose("Deploying to shadow database");

                    string message;
                    if (!_deployToShadowDatabase(databaseProject, out message)) {
                        return BuildFailed(message);
                    }

                    // The deprecation warning is raised only after a shadow deployment that logged
                    // no errors.
                    if (!_log.HasLoggedErrors && _dbBuildTaskRequest.ShowDacPacDeprecatedWarning)     //This is a post-build check
                    {
                        _log.LogWarning(@"DacPac has been deprecated as a RenbeDor project option. To prevent this warning, edit the project file and set the GenerateCreateScript property to False.", databaseProject.Settings.MSBuildProjectFullPath);
                    }
                }

                Console.WriteLine();

                // The SQLCMD variables from the project settings are joined with the format
                // {0}="{1}" followed by a space, and the resulting string is returned to the
                // caller.
                _result.SqlCmdExeArgumentsWithValues = SetVarStatementFactory.GetConcatenatedSqlCmdVarString(databaseProject.Settings, "{0}=\"{1}\" ");
                _result.IntermediateFileWrites = intermediateFiles.ToArray();
                _result.OutputFileWrites = outputFiles.ToArray();
            }
            catch (Exception ex)
            {
                // Catches anything the inner handlers did not. The project path is empty when the
                // project was never created, because string.Format writes a null argument as an
                // empty string.
                return BuildFailed(string.Format("Build failed with error: {0}, {1}", ex.Message, databaseProject?.Settings.MSBuildProjectFullPath));
            }

            _result.Succeeded = true;
            return _result;
        }

        /// <summary>
        /// A null message means a callee has already logged the error, so only the Succeeded flag
        /// changes.
        /// </summary>
        private DBBuildTaskResult BuildFailed(string errorMessage)
        {
            if (errorMessage != null)
                _log.LogError(errorMessage);
            _result.Succeeded = false;
            return _result;
        }

        
        /// <summary>
        /// Deploys changes to the Shadow database and reports back any pending changes
        /// </summary>
        /// <param name="databaseProject"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool _deployToShadowDatabase(IDatabaseProject databaseProject, out string message)
        {
            try
            {
                // The progress reporter writes to the same MSBuild logger, so deployment progress
                // and errors appear in one build log.
                var progressReporter = ProgressReporter.CreateFromLogger(_log.Log);

                _log.LogMessageFromText("Validating Deployment Scripts...", MessageImportance.High);
                ShadowDeploymentService.DeployShadowDatabase(
                    databaseProject,
                    progressReporter,
                    _log.Log);

                // Deployment errors arrive through the logger rather than as exceptions; returning
                // a null message stops the caller from logging a second error.
                if (_log.HasLoggedErrors)
                {
                    message = null;
                    return false;
                }

                message = "Succeeded";
                return true;
            }
            catch (Exception e)
            {
                // An exception is turned into a message for the caller to log; nothing is logged
                // here.
                message = @"An error occurred while attempting to verify your deployment scripts: " + e.Message;
                return false;
            }
        }
    }

    public class DBBuildTaskRequest
    {
        public string[] PropertiesFile { get; set; }
        public string ProjectFolder { get; set; }
        public string OutputDirectory { get; set; }
        public string DeploymentScriptName { get; set; }
        public string ShadowConnectionString { get; set; }
        public string ShadowDatabase { get; set; }
        public string[] Scripts { get; set; }
        public bool GenerateCreateScript { get; set; }
        public bool GenerateOctopusNuPkg { get; set; }
        public bool ShowDacPacDeprecatedWarning { get; set; }
        public string DatabasePackageVersion { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseSchemaProviderName { get; set; }
    }
    /// <summary>
    /// Succeeded is set on every exit; the file-write arrays and SQLCMD string are filled only on
    /// the success path, so a failed result leaves them null.
    /// </summary>
    public class DBBuildTaskResult
    {
        public bool Succeeded;
        public ITaskItem[] IntermediateFileWrites { get; set; }
        public ITaskItem[] OutputFileWrites { get; set; }
        public string SqlCmdExeArgumentsWithValues { get; set; }
    }
}

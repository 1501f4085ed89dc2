/*
 * Builds a patch script for a target database from a prepared project and, in unattended builds,
 * deploy preview and drift reports beside it. The public Execute copies request values into
 * properties that the helper methods read, then the private Execute checks the report style and
 * access, replaces the old patch file, loads migrations, works out which migrations are unapplied
 * and writes the patch script. Outside Visual Studio, and only with a shadow database, it runs
 * deploy preview and drift analysis, listing the report files it finds afterwards as file writes.
 * It ends by warning about deploy-once migrations changed since deployment, and success is simply
 * whether the MSBuild logger has recorded any error.
 */
namespace RenbeDor.MsBuild.Performers
{
    using RenbeDor.Entities;
    using RenbeDor.Filesystem;
    using RenbeDor.Migrations;
    using RenbeDor.Baseline;
    using RenbeDor.Connections;
    using RenbeDor.Services;
    using RenbeDor.Reports;
    using RenbeDor.TransactSql;
    using Microsoft.Build.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Build.Utilities;   
    using System.Threading;
    using Autofac;
    using RenbeDor.Licensing;
    using ZalriLio.Versioning.Core.BuildExecution;
    using ZalriLio.Versioning.Core.BuildExecution.Patching;
    using IO = System.IO;

    internal class PatchTaskPerformer : ITaskPerformer<PatchTaskRequest, PatchTaskResult>
    {
        /// <summary>
        /// The MSBuild logger is the only success signal: every path ends by reading
        /// HasLoggedErrors.
        /// </summary>
        private readonly TaskLoggingHelper Log;
        /// <summary>
        /// The scope is used only to resolve ISentry with the Visual Studio flag of the current
        /// project.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public PatchTaskPerformer(TaskLoggingHelper log, ILifetimeScope scope)
        {
            Log = log;
            _scope = scope;
        }

        /// <summary>
        /// These properties are shared state: the public Execute fills the inputs from the request
        /// before the helper methods read them, while IntermediateFileWrites and
        /// DatabaseCreatePending are outputs written during the run.
        /// </summary>
        public string DatabaseName { get; set; }
        public string OutputDirectory { get; set; }
        public string PatchScriptName { get; set; }
        public bool SkipDriftAnalysis { get; set; }
        public bool SkipDeployPreview { get; set; }
        public string DriftSyncScriptFileName { get; set; }
        public string DeployPreviewReportFileName { get; set; }
        public string DeployPreviewSummaryFileName { get; set; }
        public string OctoPackNuSpecFilePath { get; set; }
        public string DriftReportFileName { get; set; }
        public string ReportStyle { get; set; }
        public ITaskItem[] IntermediateFileWrites { get; set; }
        public bool DatabaseCreatePending { get; set; }

        /// <summary>
        /// The request's project already carries the target connection, the mapped settings and
        /// the package version; the new request has no shadow inputs.
        /// </summary>
        public PatchTaskResult Execute(PatchTaskRequest request, CancellationToken cancellationToken)
        {
            DatabaseName = request.DatabaseName;
            OutputDirectory = request.OutputDirectory;
            PatchScriptName = request.PatchScriptName;
            SkipDriftAnalysis = request.SkipDriftAnalysis;
            SkipDeployPreview = request.SkipDeployPreview;
            DriftSyncScriptFileName = request.DriftSyncScriptFileName;
            DeployPreviewReportFileName = request.DeployPreviewReportFileName;
            DeployPreviewSummaryFileName = request.DeployPreviewSummaryFileName;
            OctoPackNuSpecFilePath = request.OctoPackNuSpecFilePath;
            DriftReportFileName = request.DriftReportFileName;
            ReportStyle = request.ReportStyle;

            bool succeeded;
            Execute(request, out succeeded);
            // IntermediateFileWrites is null when the run stopped before the report steps; that
            // becomes an empty list, and otherwise each item is reduced to its ItemSpec path.
            return new PatchTaskResult
            {
                Succeeded = succeeded,
                IntermediateFileWrites = (IntermediateFileWrites ?? new ITaskItem[0]).Select(x => x.ItemSpec).ToList(),
                DatabaseCreatePending = DatabaseCreatePending
            };
        }

        private void Execute(PatchTaskRequest request, out bool succeeded)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric strings; a null
            // ReportStyle fails to parse and is printed as empty in the error.
            if (!Enum.TryParse<ReportStyle>(ReportStyle, out ReportStyle reportStyle))
            {
                var reportStyleNames = String.Join(", ", Enum.GetNames(typeof(ReportStyle)));
                LogError($"Invalid ReportStyle specified: {ReportStyle ?? string.Empty}. Possible values are {reportStyleNames}");
                succeeded = false;
                return;
            }

            LogVerbose($"Parsed ReportStyle: {reportStyle}");

            // The sandbox properties serve as the target here; this local feeds only the start
            // message, and later steps read the same properties from the project.
            var connProperties = request.DatabaseProject.SandboxDatabaseProperties;
            
            // A null value turns off the preview and drift steps later.
            IConnProperties shadowConnProperties = request.DatabaseProject.ShadowDatabaseProperties;

            LogMessage("Building patch for the [" + DatabaseName + "] database on [" + connProperties.DatabaseServerDisplay + "]...\r\n");

            DatabaseProject databaseProject = null;

            try
            {
                LogVerbose("Initialising Database Project");
                // The request must carry the concrete DatabaseProject type; any other
                // implementation throws InvalidCastException, which the outer catch logs with a
                // null project path.
                databaseProject = (DatabaseProject)request.DatabaseProject;

                bool unattendedMode = !databaseProject.Settings.BuildingInsideVisualStudio;
                LogVerbose($"UnattendedMode: {unattendedMode}");

                // When access is denied, the run ends with succeeded derived from the logger, so a
                // denial that logged no error counts as success even though no patch is built.
                if (!_scope.Resolve<ISentry>(new NamedParameter("BuildingInsideVisualStudio", databaseProject.Settings.BuildingInsideVisualStudio)).GrantsAccess())
                {
                    LogVerbose("Licensing has denied access");
                    succeeded = !Log.HasLoggedErrors;
                    return;
                }

                IO.DirectoryInfo outputDir = new IO.DirectoryInfo(OutputDirectory);

                if (!outputDir.Exists)
                {
                    LogVerbose("Creating output directory");
                    outputDir.Create();
                }

                // The patch path is the output directory joined with PatchScriptName; any existing
                // file is removed before generation.
                IO.FileInfo patchFile = new IO.FileInfo(IO.Path.Combine(outputDir.FullName, PatchScriptName));

                if (patchFile.Exists)
                {
                    LogVerbose("Removing existing output file");
                    patchFile.Delete();
                }
     
                List<ITaskItem> fileWrites = new List<ITaskItem>();
                // The patch file is listed first; the list reaches IntermediateFileWrites only
                // after the patch and report steps finish.
                fileWrites.Add(new TaskItem(patchFile.FullName));

                try
                {
                    LogVerbose("Loading migrations in to project");
                    DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, Log);
                    
                    // Stays null when migration loading logged errors, which leaves
                    // DatabaseCreatePending false in that case.
                    DeployType? deployTypePending = null;

                    if (Log == null || !Log.HasLoggedErrors)
                    {
                        LogVerbose("Getting migrations");
                        DeployType outDeployType;
                        // The deploy type found with the unapplied migrations is reused to pick
                        // the baseline migrations, so both lists describe the same sandbox state.
                        var migrationsPendingDeployment = UnappliedMigrationProvider.GetUnappliedMigrations(databaseProject.Migrations, databaseProject.SandboxDatabaseProperties, databaseProject, null, out outDeployType).ToList();
                        IList<Migration> baselineMigrations = BaselineMigrationProvider.GetBaselineMigrationList(databaseProject.Migrations, databaseProject, outDeployType, databaseProject.SandboxDatabaseProperties, Log);

                        LogVerbose("Generating patch script");
                        // The script is written to the patch file with pre- and post-deploy
                        // scripts included, one shared transaction rather than one per migration,
                        // no import marking, and TeamCity messages only when the settings ask for
                        // them.
                        GeneratePatchService.GeneratePatchScript(
                            migrationsPendingDeployment, 
                            markAsImported: false, 
                            databaseProject: databaseProject, 
                            baselineMigrations: baselineMigrations,
                            targetDatabaseName: DatabaseName,
                            targetConnection: databaseProject.SandboxDatabaseProperties,
                            showTeamCityMessages: databaseProject.Settings.BuildTeamCityMessage(),
                            oneTransactionPerMigration: false,
                            includePrePostDeployScripts: true,
                            outputFile: patchFile,
                            taskLoggingHelper: Log);

                        deployTypePending = outDeployType;
                        LogVerbose($"DeployTypePending: {deployTypePending}");
                    }

                    // True only when the pending deploy type is CreateNewDatabase, which means the
                    // target would be created from scratch.
                    DatabaseCreatePending = (deployTypePending == DeployType.CreateNewDatabase);
                    LogVerbose($"DatabaseCreatePending: {DatabaseCreatePending}");
                }
                catch (Exception e)
                {
                    // Returning here skips the reports, the deploy-once check and the update of
                    // IntermediateFileWrites.
                    LogError(string.Format(@"An error occurred while attempting to create a patch script: {0}", e.Message));
                    succeeded = !Log.HasLoggedErrors;
                    return;
                }

                // The reports run only outside Visual Studio. A missing shadow database produces
                // warnings rather than errors, so the build can still succeed without them.
                if (unattendedMode)
                {
                    if (!SkipDeployPreview)
                    {
                        if (shadowConnProperties == null)
                        {                      
                            LogWarning("Cannot generate a deploy preview report because the ShadowServer property was not set. This property should be set to a valid SQL Server server/instance, preferably in a test environment so that RenbeDor can generate the shadow database.", databaseProject.Settings.MSBuildProjectFullPath);
                        }
                        else
                        {
                            LogVerbose("Performing deploy preview");
                            _performDeployPreview(databaseProject, outputDir, fileWrites, reportStyle, patchFile.FullName);
                        }
                    }

                    if (!SkipDriftAnalysis)
                    {
                        if (shadowConnProperties == null)
                        {
                            LogWarning("Cannot perform drift analysis because the ShadowServer property was not set. This property should be set to a valid SQL Server server/instance, preferably in a test environment so that RenbeDor can generate the shadow database.", databaseProject.Settings.MSBuildProjectFullPath);
                        }
                        else
                        {
                            LogVerbose("Performing drift analysis");
                            _performDriftAnalysis(databaseProject, outputDir, fileWrites, reportStyle);
                        }
                    }
                }

                // Holds the patch file plus any report files that existed after their steps ran.
                IntermediateFileWrites = fileWrites.ToArray();

                LogVerbose("Checking deploy once migrations");

                // Runs for Visual Studio builds as well; it only logs warnings, so it never fails
                // the build by itself.
                _checkDeployOnceMigrationsUnmodified(databaseProject);
            }
            catch (Exception e)
            {
                // Unexpected exceptions are logged against the project file when the project is
                // known; the logged error then makes succeeded false.
                Log.LogErrorFromException(e, false, false, databaseProject?.Settings.MSBuildProjectFullPath);
            }

            succeeded = !Log.HasLoggedErrors;
        }

        private void _performDriftAnalysis(
            DatabaseProject databaseProject, 
            IO.DirectoryInfo outputDir, 
            List<ITaskItem> fileWrites, 
            ReportStyle reportStyle)
        {
            var driftSyncFile = new IO.FileInfo(IO.Path.Combine(outputDir.FullName, DriftSyncScriptFileName));
            var driftReportFile = new IO.FileInfo(IO.Path.Combine(outputDir.FullName, DriftReportFileName));

            LogVerbose($"DriftSyncFile: {driftSyncFile.FullName}");
            LogVerbose($"DriftReportFile: {driftReportFile.FullName}");

            DriftAnalysisReportGenerator.PerformDriftAnalysis(
                databaseProject,
                driftSyncFile,
                driftReportFile,
                reportStyle,
                Log);
            
            // A fresh FileInfo reads existence from disk now rather than from any state held by
            // the earlier instance; a step that wrote nothing adds nothing.
            if (new IO.FileInfo(driftSyncFile.FullName).Exists) fileWrites.Add(new TaskItem(driftSyncFile.FullName));
            if (new IO.FileInfo(driftReportFile.FullName).Exists) fileWrites.Add(new TaskItem(driftReportFile.FullName));
        }

        private void _performDeployPreview(IDatabaseProject databaseProject, 
            IO.DirectoryInfo outputDir, 
            List<ITaskItem> fileWrites, 
            ReportStyle reportStyle,
            string outputScriptPath)
        {
            var deployPreviewFile = new IO.FileInfo(IO.Path.Combine(outputDir.FullName, DeployPreviewReportFileName));
            var deploySummaryFile = new IO.FileInfo(IO.Path.Combine(outputDir.FullName, DeployPreviewSummaryFileName));
            // The nuspec path is optional; without it, null is passed to the preview generator.
            var octoPackNuSpecFile = OctoPackNuSpecFilePath != null ? new IO.FileInfo(OctoPackNuSpecFilePath) : null;

            LogVerbose($"DeployPreviewFile: {deployPreviewFile.FullName}");
            LogVerbose($"DeploySummaryFile: {deploySummaryFile.FullName}");
            LogVerbose($"OctoPackNuSpecFile: {octoPackNuSpecFile?.FullName}");

            DeployPreviewReportGenerator.GenerateDeployPreview(
                databaseProject: databaseProject,
                octopusNuSpecFile: octoPackNuSpecFile,
                reportOutputFile: deployPreviewFile,
                deploySummaryOutputFile: deploySummaryFile,
                scriptFile: outputScriptPath,
                reportStyle: reportStyle,
                Log: Log);

            // Only the preview report file is checked and listed here.
            if (new IO.FileInfo(deployPreviewFile.FullName).Exists)
                fileWrites.Add(new TaskItem(deployPreviewFile.FullName));
        }

        private void _checkDeployOnceMigrationsUnmodified(IDatabaseProject databaseProject)
        {           
            var migrations = MigrationLogHelpers.GetModifiedDeployOnceMigrations(
                databaseProject,
                databaseProject.SandboxDatabaseProperties);

            // For server sql01 and database Shop this gives "[sql01]. [Shop]"; Trim strips only
            // outer whitespace, so the brackets are always present.
            var connectionDisplay = $"[{databaseProject.SandboxDatabaseProperties.DatabaseServerDisplay}]. [{databaseProject.SandboxDatabaseProperties.DatabaseName}]".Trim();

            foreach (var migration in migrations)
            {
                // Each warning carries the migration's file path, so the build output points at
                // that file.
                LogWarning($"This migration has changed since it was deployed to {connectionDisplay}. These changes will not be applied to the target unless the database is dropped/redeployed.", migration.MigrationFile.FullName);
            }
        }

        private void LogError(string message)
        {
            // Every location field is empty or zero, so only the message text identifies the
            // error.
            Log.LogError("", "", "", "", 0, 0, 0, 0, message);
        }

        private void LogWarning(string message, string file = "")
        {
            Log.LogWarning("", "", "", file, 0, 0, 0, 0, message);
        }

        private void LogMessage(string message)
        {
            Log.LogMessageFromText(message, MessageImportance.High);
        }

        private void LogVerbose(string message)
        {
            Log.LogMessageFromText(message, MessageImportance.Low);
        }
    }
}

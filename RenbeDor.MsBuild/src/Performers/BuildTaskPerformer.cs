/*
 * Runs a database build for an MSBuild task. The task request is copied into a DBBuildTaskRequest,
 * with the schema provider name read from the project's DSP property. DBBuildTask does the work,
 * with a licence sentry resolved from the scope. After a successful build whose shadow counts as
 * deployed, a snapshot generated from the project's database is copied to the snapshot package
 * path in the output directory and added to the output files. The result reports success, the
 * intermediate and output file paths, and the sqlcmd arguments.
 */
namespace RenbeDor.MsBuild.Performers
{
    using System.Linq;
    using System.Threading;
    using Autofac;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;
    using RenbeDor.Analytics;
    using RenbeDor.Licensing;
    using RenbeDor.MsBuild.Implementation;
    using RenbeDor.MsBuild.Services;
    using RenbeDor.SqlCompare;
    using ZalriLio.Versioning.Core.BuildExecution.Building;
    using ZalriLio.Versioning.Core.MsBuild.VersioningProject;
    using IO = System.IO;

    /// <summary>
    /// Builds through the build implementation, given a DBBuildTaskRequest built from the task request.
    /// After a build validated on the shadow database, the shadow's schema snapshot is written as
    /// the snapshot package.
    /// </summary>
    internal class BuildTaskPerformer : ZalriLio.Versioning.Core.BuildExecution.ITaskPerformer<BuildTaskRequest, BuildTaskResult>
    {
        private readonly IBuildEngine _buildEngine;
        private readonly TaskLoggingHelper _log;
        private readonly IFurReporterFactory _furReporterFactory;
        private readonly IProjectInstanceProvider _projectInstanceProvider;
        private readonly ILifetimeScope _scope;

        public BuildTaskPerformer(IBuildEngine buildEngine, TaskLoggingHelper log, IFurReporterFactory furReporterFactory,
            IProjectInstanceProvider projectInstanceProvider, ILifetimeScope scope)
        {
            _buildEngine = buildEngine;
            _log = log;
            _furReporterFactory = furReporterFactory;
            _projectInstanceProvider = projectInstanceProvider;
            _scope = scope;
        }

        public BuildTaskResult Execute(BuildTaskRequest request, CancellationToken cancellationToken)
        {
            // DSP is not carried on the task request, so it is read from the evaluated project
            // instance that the build engine gives.
            var dbBuildTaskRequest = new DBBuildTaskRequest
            {
                ProjectFolder = request.ProjectFolder,
                ShowDacPacDeprecatedWarning = request.ShowDacPacDeprecatedWarning,
                DeploymentScriptName = request.DeploymentScriptName,
                DatabaseName = request.DatabaseName,
                Scripts = request.Scripts,
                GenerateCreateScript = request.GenerateCreateScript,
                OutputDirectory = request.OutputDirectory,
                DatabasePackageVersion = request.DatabasePackageVersion,
                ShadowConnectionString = request.ShadowConnectionString,
                GenerateOctopusNuPkg = request.GenerateOctopusNuPkg,
                ShadowDatabase = request.ShadowDatabase,
                DatabaseSchemaProviderName = _projectInstanceProvider.GetProjectInstance(_buildEngine).GetPropertyValue("DSP")
            };

            var settings = request.DatabaseProject.Settings;
            // The sentry is resolved for each run with BuildingInsideVisualStudio as a named
            // parameter, so its licence check is told whether the build runs inside Visual Studio.
            var sentry = _scope.Resolve<ISentry>(new NamedParameter("BuildingInsideVisualStudio", settings.BuildingInsideVisualStudio));
            var result = new DBBuildTask(_buildEngine, new TaskLoggingHelperWrapper(_log), _furReporterFactory, sentry, dbBuildTaskRequest).Execute();

            // A null OutputFileWrites becomes an empty list of ItemSpec strings, so the snapshot
            // path can still be added to it.
            var outputFiles = (result.OutputFileWrites ?? new ITaskItem[0]).Select(x => x.ItemSpec).ToList();
            // The shadow counts as deployed when the project has shadow properties, unless a
            // Visual Studio build set BuildOptionSkipShadowDeployVS. For example, inside Visual
            // Studio with that option on, shadowDeployed is false and no snapshot is written.
            var shadowDeployed = request.DatabaseProject.ShadowDatabaseProperties != null && !(settings.BuildingInsideVisualStudio && settings.BuildOptionSkipShadowDeployVS);
            // An empty or null SnapshotPackageName turns the snapshot package off even after a
            // successful shadow build.
            if (result.Succeeded && shadowDeployed && !string.IsNullOrEmpty(request.SnapshotPackageName))
            {
                var snapshotPackage = IO.Path.Combine(request.OutputDirectory, request.SnapshotPackageName);
                var snapshot = CompareSnapshotGenerator.GenerateSnapshotFromDatabase(request.DatabaseProject);
                // Copy overwrites an existing package, and the generated file is then deleted, so
                // only the package remains; its full path is recorded as an output.
                IO.File.Copy(snapshot.FullName, snapshotPackage, true);
                snapshot.Delete();
                outputFiles.Add(IO.Path.GetFullPath(snapshotPackage));
            }

            // Intermediate writes get the same null-to-empty handling as the outputs.
            return new BuildTaskResult
            {
                Succeeded = result.Succeeded,
                IntermediateFileWrites = (result.IntermediateFileWrites ?? new ITaskItem[0]).Select(x => x.ItemSpec).ToList(),
                OutputFileWrites = outputFiles,
                SqlCmdExeArgumentsWithValues = result.SqlCmdExeArgumentsWithValues
            };
        }
    }
}

/*
 * Defines the request and result shapes that MSBuild tasks and their performers pass for build,
 * patch, deploy and clean. It also defines the generic performer contract and a handler that turns
 * any exception into a failed task. Each request derives from TaskRequest and each result from
 * TaskResult, so every performer reports a Succeeded flag. BuildExceptionHandler creates the
 * request inside its try block, so failures while making the request are handled the same way as
 * failures while running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RenbeDor;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.BuildExecution
{
    /// <summary>
    /// What every task hands its performer: the project folder, the target database name and the
    /// project built from the MSBuild project (null for a clean).
    /// </summary>
    public abstract class TaskRequest
    {
        public string ProjectFolder { get; set; }
        public string DatabaseName { get; set; }
        public IDatabaseProject DatabaseProject { get; set; }
    }

    /// <summary>
    /// Succeeded defaults to false, so a result left unset reports failure.
    /// </summary>
    public class TaskResult
    {
        public bool Succeeded { get; set; }
    }

    /// <summary>
    /// Does the work of one task.
    /// </summary>
    public interface ITaskPerformer<TRequest, TResult> where TRequest : TaskRequest where TResult : TaskResult
    {
        /// <summary>
        /// Performers receive the build's cancellation token; each one decides whether to pass it
        /// on to its work.
        /// </summary>
        TResult Execute(TRequest request, CancellationToken cancellationToken);
    }
}

namespace ZalriLio.Versioning.Core.BuildExecution.Exceptions
{
    public interface IBuildExceptionHandler
    {
        /// <summary>
        /// Returns only whether the task succeeded; the request is built through the delegate
        /// instead of being passed in ready-made.
        /// </summary>
        bool HandlePossibleExceptions<TRequest>(Func<TRequest> createRequest, Func<TRequest, TaskResult> executeTask);
    }

    /// <summary>
    /// Runs a task's request and work; an exception from either is logged through the build
    /// output and the task fails.
    /// </summary>
    internal class BuildExceptionHandler : IBuildExceptionHandler
    {
        private readonly IBuildOutput _buildOutput;

        public BuildExceptionHandler(IBuildOutput buildOutput)
        {
            _buildOutput = buildOutput;
        }

        public bool HandlePossibleExceptions<TRequest>(Func<TRequest> createRequest, Func<TRequest, TaskResult> executeTask)
        {
            try
            {
                // createRequest runs inside the try, so an exception while building the request is
                // reported too; only Succeeded comes back.
                return executeTask(createRequest()).Succeeded;
            }
            catch (Exception e)
            {
                // The exception goes to the build output under a fixed message, and false is
                // returned instead of rethrowing, so the task fails without an unhandled
                // exception.
                _buildOutput.UnexpectedException("The task failed", e);
                return false;
            }
        }
    }
}

namespace ZalriLio.Versioning.Core.BuildExecution.Building
{
    public class BuildTaskRequest : TaskRequest
    {
        public string[] Scripts { get; set; }
        public string OutputDirectory { get; set; }
        public string DeploymentScriptName { get; set; }
        public string SnapshotPackageName { get; set; }
        public bool GenerateCreateScript { get; set; }
        public bool GenerateOctopusNuPkg { get; set; }
        public string OctoPackNuSpecFilePath { get; set; }
        public bool ShowDacPacDeprecatedWarning { get; set; }
        public string DatabasePackageVersion { get; set; }
        public string ShadowConnectionString { get; set; }
        public string ShadowDatabase { get; set; }
        public bool IntegrateWithSqlMonitor { get; set; }
    }

    public class BuildTaskResult : TaskResult
    {
        /// <summary>
        /// Both lists start empty rather than null, so a performer that never sets them still
        /// returns something enumerable.
        /// </summary>
        public IEnumerable<string> IntermediateFileWrites { get; set; } = new string[0];
        public IEnumerable<string> OutputFileWrites { get; set; } = new string[0];
        public string SqlCmdExeArgumentsWithValues { get; set; }
    }
}

namespace ZalriLio.Versioning.Core.BuildExecution.Patching
{
    public class PatchTaskRequest : TaskRequest
    {
        public string ReportStyle { get; set; }
        public string ConnectionString { get; set; }
        public string SnapshotPackagePath { get; set; }
        public string DatabasePackageVersion { get; set; }
        public string OutputDirectory { get; set; }
        public string PatchScriptName { get; set; }
        public bool SkipDeployPreview { get; set; }
        public bool SkipDriftAnalysis { get; set; }
        public string DeployPreviewReportFileName { get; set; }
        public string DeployPreviewSummaryFileName { get; set; }
        public string DriftReportFileName { get; set; }
        public string DriftSyncScriptFileName { get; set; }
        public string OctoPackNuSpecFilePath { get; set; }
        public bool IntegrateWithSqlMonitor { get; set; }
    }

    public class PatchTaskResult : TaskResult
    {
        /// <summary>
        /// Starts empty for the same reason as the build result's file lists.
        /// </summary>
        public IEnumerable<string> IntermediateFileWrites { get; set; } = new string[0];
        public bool DatabaseCreatePending { get; set; }
    }
}

namespace ZalriLio.Versioning.Core.BuildExecution.Deploying
{
    public class DeployTaskRequest : TaskRequest
    {
        public string DeployScriptFile { get; set; }
        public string SnapshotPackagePath { get; set; }
        public string ConnectionString { get; set; }
    }
}

namespace ZalriLio.Versioning.Core.BuildExecution.Cleaning
{
    public class CleanTaskRequest : TaskRequest
    {
        public string ShadowConnectionString { get; set; }
        public string ShadowDatabase { get; set; }
        public DatabaseProjectSettings Settings { get; set; }
    }
}

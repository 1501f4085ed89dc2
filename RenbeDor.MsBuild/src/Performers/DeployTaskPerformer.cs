/*
 * Runs a deployment script against the project's sandbox connection for the deploy task. The
 * public Execute wraps a private overload that reports success through an out parameter, so every
 * return path must set it. A licence check through a sentry resolved from the scope comes first.
 * Then the script runs through SqlCmdExecutor with the task's cancellation token. The run fails if
 * the log records errors or if an exception is thrown, whose message is logged.
 */
namespace RenbeDor.MsBuild.Performers
{
    using System;
    using RenbeDor.Connections;
    using RenbeDor.Filesystem;
    using RenbeDor.Scripts;
    using RenbeDor.TransactSql;
    using RenbeDor.Properties;
    using IO = System.IO;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;
    using Entities;
    using Autofac;
    using RenbeDor.Licensing;
    using ZalriLio.Versioning.Core.BuildExecution;
    using ZalriLio.Versioning.Core.BuildExecution.Deploying;

    internal class DeployTaskPerformer : ITaskPerformer<DeployTaskRequest, TaskResult>
    {
        private readonly TaskLoggingHelper Log;
        private readonly ILifetimeScope _scope;

        public DeployTaskPerformer(TaskLoggingHelper log, ILifetimeScope scope)
        {
            Log = log;
            _scope = scope;
        }

        public TaskResult Execute(DeployTaskRequest request, System.Threading.CancellationToken cancellationToken)
        {
            bool succeeded;
            Execute(request, cancellationToken, out succeeded);
            return new TaskResult { Succeeded = succeeded };
        }

        private void Execute(DeployTaskRequest request, System.Threading.CancellationToken cancellationToken, out bool succeeded)
        {
            // The empty default schema name is passed unchanged to the script execution.
            var defaultSchemaName = "";

            // The request's project holds the target connection and the mapped settings, and no
            // shadow connection, because a deploy only runs a script against the target.
            var databaseProject = request.DatabaseProject;
            var connProperties = databaseProject.SandboxDatabaseProperties;

            LogMessage("Deploying \"" + request.DeployScriptFile + "\" to the [" + request.DatabaseName + "] database on [" +
                        connProperties.DatabaseServerDisplay + "]");

            // A refused licence logs an error and returns; success is then read from the log,
            // which now holds that error, so it comes out false.
            if (!_scope.Resolve<ISentry>(new NamedParameter("BuildingInsideVisualStudio", databaseProject.Settings.BuildingInsideVisualStudio)).GrantsAccess())
            {
                LogError("To enable RenbeDor, follow the instructions in the RenbeDor window.");
                succeeded = !Log.HasLoggedErrors;
                return;
            }

            try
            {
                LogVerbose("Executing script");
                // The deploy task's token stops sqlcmd when the build is cancelled.
                SqlCmdExecutor.ExecuteSqlCmdScriptIfNoErrors(databaseProject, databaseProject.SandboxDatabaseProperties, new IO.FileInfo(request.DeployScriptFile), defaultSchemaName, Log, cancellationToken);

                // Script errors reach the log instead of being thrown, so the log is checked after
                // the script has run.
                if (Log.HasLoggedErrors)
                {
                    succeeded = false;
                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception becomes a single logged error carrying its message, and the deploy
                // fails without rethrowing.
                LogError(string.Format("An error occurred while attempting to deploy the patch deployment script: {0}", e.Message));
                succeeded = false;
                return;
            }

            succeeded = true;
        }

        private void LogError(string message)
        {
            // The empty file and zero position arguments log an error with no source location.
            Log.LogError("", "", "", "", 0, 0, 0, 0, message);
        }

        private void LogMessage(string message)
        {
            // High importance shows in normal MSBuild output.
            Log.LogMessageFromText(message, MessageImportance.High);
        }

        private void LogVerbose(string message)
        {
            // Low importance appears only at detailed verbosity.
            Log.LogMessageFromText(message, MessageImportance.Low);
        }
    }
}

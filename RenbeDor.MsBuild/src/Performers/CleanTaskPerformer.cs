/*
 * Drops the project's shadow database during a clean. This happens only when both the shadow
 * connection string and the database name are set and the database exists. The database is set
 * read-write before the drop script runs. The result succeeds unless an error was logged on the
 * task log.
 */
namespace RenbeDor.MsBuild.Performers
{
    using System.Threading;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;
    using RenbeDor.Connections;
    using RenbeDor.Entities;
    using RenbeDor.Properties;
    using ZalriLio.Versioning.Core.BuildExecution;
    using ZalriLio.Versioning.Core.BuildExecution.Cleaning;

    /// <summary>
    /// Drops the shadow database when the project has one, made read-write first as the shadow
    /// deployment drops it; with no shadow configured there is nothing to clean.
    /// </summary>
    internal class CleanTaskPerformer : ITaskPerformer<CleanTaskRequest, TaskResult>
    {
        private readonly TaskLoggingHelper _log;

        public CleanTaskPerformer(TaskLoggingHelper log)
        {
            _log = log;
        }

        public TaskResult Execute(CleanTaskRequest request, CancellationToken cancellationToken)
        {
            // If either value is empty, no shadow is configured and nothing is dropped.
            if (!string.IsNullOrEmpty(request.ShadowConnectionString) && !string.IsNullOrEmpty(request.ShadowDatabase))
            {
                var shadowConnProperties = new ConnProperties(request.ShadowConnectionString, request.ShadowDatabase, DatabaseType.Shadow);
                if (shadowConnProperties.DoesDatabaseExist())
                {
                    _log.LogMessageFromText("Dropping the Shadow database [" + request.ShadowDatabase + "] on [" + shadowConnProperties.DatabaseServerDisplay + "]", MessageImportance.High);
                    // Both resource scripts run on the shadow connection: first the read-write
                    // script, then the drop.
                    shadowConnProperties.ExecuteSqlCmdScript(Resources.SetDatabaseReadWrite);
                    shadowConnProperties.ExecuteSqlCmdScript(Resources.DropDatabase);
                }
            }

            // Success is read from the task log's error flag, not from the scripts themselves.
            return new TaskResult { Succeeded = !_log.HasLoggedErrors };
        }
    }
}

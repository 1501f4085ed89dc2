/*
 * Base for the database MSBuild tasks, running each one on a worker thread inside a per-run
 * Autofac scope. Execute opens a scope over the shared engine container with this task's logger
 * and build engine, resolves the services subclasses use, then runs the work with cancellation
 * support. On the worker, the exception handler receives the subclass's request builder and
 * ExecuteTask, which records analytics, calls the performer and copies its result back.
 * Cancellation from MSBuild or from the resolved canceller cancels the token source when a
 * subclass supplies one, and otherwise aborts the worker thread.
 */
using System;
using System.Threading;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

using Autofac;

using ZalriLio.Versioning.Core.BuildExecution;
using ZalriLio.Versioning.Core.BuildExecution.Exceptions;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Validation;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings;

using ZalriLio.Versioning.Core.EngineFacade;

using RenbeDor.Analytics;
using RenbeDor.MsBuild.Contracts;
using RenbeDor.MsBuild.Logging;
using RenbeDor.MsBuild.Services;

using ILogger = ZalriLio.Versioning.Engine.Api.ILogger;

namespace RenbeDor.MsBuild
{
    public abstract class RenbeDorTask<TRequest, TPerformerResult> : Task, ICancelableTask where TRequest : TaskRequest where TPerformerResult : TaskResult
    {
        private readonly IContainer _container;
        private readonly ILogger _log;
        private event EventHandler<EventArgs> Canceled;

        /// <summary>
        /// Volatile because Cancel can run on a thread other than the one executing
        /// ExecuteWithCancellation, which reads the flag several times.
        /// </summary>
        private volatile bool _cancel;
        private ITaskCanceller _taskCanceller;
        private ITaskPerformer<TRequest, TPerformerResult> _taskPerformer;
        protected string CancellationPendingMessage;

        /// <summary>
        /// Null unless a subclass creates it; when null the performer gets CancellationToken.None
        /// and a cancel request aborts the worker thread instead.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSrc { get; set; }

        /// <summary>
        /// These services are assigned in Execute from the lifetime scope and are null before that,
        /// so subclasses can only rely on them inside the abstract methods called during the run.
        /// </summary>
        protected IFurReporter FurReporter;
        protected IDatabaseProjectProvider DatabaseProjectProvider;
        protected IProjectInstanceProvider ProjectInstanceProvider;
        protected IConnectionDetailsProvider ConnectionDetailsProvider;
        protected IDatabaseConnectionInfoFactory DatabaseConnectionInfoFactory;
        protected IMigrationInclusionValidator MigrationInclusionValidator;
        protected IMsBuildSettingsLoader MsBuildSettingsLoader;
        protected IBuildOutput BuildOutput;
        private IBuildExceptionHandler _buildExceptionHandler;

        protected RenbeDorTask()
        {
            _container = EngineContainer.Instance;
            // Log is MSBuild's logging helper for this task; the wrapper lets the engine's logger
            // interface write through it.
            _log = new TaskLoggingHelperWrapper(Log);
            CancellationPendingMessage = Properties.Resources.BuildCancellationPendingMessage;
        }

        [Required]
        public string ProjectFolder { get; set; }

        [Required]
        public string DatabaseName { get; set; }

        public void Cancel()
        {
            // The flag is set before Canceled is raised, so a run that has not attached its
            // handler yet still sees the request at its next check of _cancel.
            _cancel = true;
            Canceled?.Invoke(this, EventArgs.Empty);
        }

        public override bool Execute()
        {
            // The scope and what it resolves are disposed when Execute returns; BuildEngine is
            // registered as externally owned so that disposal leaves it alone.
            using (var scope = _container.BeginLifetimeScope(builder =>
            {
                builder.RegisterModule(new MsBuildModule(_log));
                // The performers log through this task and read its project through its engine.
                builder.RegisterInstance(Log);
                builder.RegisterInstance(BuildEngine).ExternallyOwned();
            }))
            {
                Log4NetLoggerConfigurator.ConfigureLogging();

                _taskPerformer = scope.Resolve<ITaskPerformer<TRequest, TPerformerResult>>();
                _taskCanceller = scope.Resolve<ITaskCanceller>();
                DatabaseProjectProvider = scope.Resolve<IDatabaseProjectProvider>();
                ProjectInstanceProvider = scope.Resolve<IProjectInstanceProvider>();
                ConnectionDetailsProvider = scope.Resolve<IConnectionDetailsProvider>();
                DatabaseConnectionInfoFactory = scope.Resolve<IDatabaseConnectionInfoFactory>();
                MigrationInclusionValidator = scope.Resolve<IMigrationInclusionValidator>();
                MsBuildSettingsLoader = scope.Resolve<IMsBuildSettingsLoader>();
                BuildOutput = scope.Resolve<IBuildOutput>();
                _buildExceptionHandler = scope.Resolve<IBuildExceptionHandler>();
                var furReporterFactory = scope.Resolve<IFurReporterFactory>();
                FurReporter = furReporterFactory.Create("ms-build");

                bool executedToCompletion;
                // Execute returns false when the run was cancelled before the worker started or
                // when the work did not report success.
                ExecuteWithCancellation(out executedToCompletion);
                return executedToCompletion;
            }
        }

        private bool PerformTask()
        {
            // Request creation and execution both go to the exception handler, so failures in
            // either reach it, and its boolean result becomes the worker's success flag.
            return _buildExceptionHandler.HandlePossibleExceptions(
                CreateTaskRequest,
                ExecuteTask
            );
        }

        private TaskResult ExecuteTask(TRequest request)
        {
            RecordPfurEvents();

            // A subclass that sets CancellationTokenSrc passes its token; for the others the
            // null-conditional yields null and CancellationToken.None is used.
            var result = _taskPerformer.Execute(request, CancellationTokenSrc?.Token ?? CancellationToken.None);
            SetTaskOutput(result);

            return result;
        }

        private void ExecuteWithCancellation(out bool executedToCompletion)
        {
            executedToCompletion = false;

            if (_cancel)
            {
                return;
            }

            // Routes the resolved canceller into the same Cancel path that MSBuild uses.
            _taskCanceller.Cancelled += (sender, args) => Cancel();

            // we may have had the task cancelled whilst the cancellation handler was being attached
            if (_cancel)
            {
                return;
            }

            bool succeeded = false;
            // The worker writes succeeded and this thread reads it only after Join, which makes
            // the write visible here.
            var workerThread = new Thread(() => succeeded = PerformTask());
            EventHandler<EventArgs> cancellationHandler = (sender, e) => PerformCancellation(workerThread);
            try
            {
                workerThread.Start();
                // The handler is attached after the thread starts; the check below covers a cancel
                // that arrives between the earlier checks and this line.
                Canceled += cancellationHandler;

                //we may have had the task cancelled before the handler was attached, so we should manually cancel if required
                if (_cancel)
                {
                    PerformCancellation(workerThread);
                }

                workerThread.Join();
                // If the worker was aborted before PerformTask returned, succeeded keeps its
                // initial false.
                executedToCompletion = succeeded;
            }
            catch
            {
                // An exception on this thread, for example from Start or Join, aborts the worker
                // before rethrowing.
                workerThread.Abort();
                throw;
            }
            finally
            {
                // Detaching stops a later Cancel from acting on a finished thread; the token
                // source is disposed whether the run succeeded, failed or was cancelled.
                Canceled -= cancellationHandler;
                CancellationTokenSrc?.Dispose();
            }
        }

        protected abstract TRequest CreateTaskRequest();
        protected abstract void SetTaskOutput(TPerformerResult result);
        protected abstract void RecordPfurEvents();

        private void PerformCancellation(Thread workerThread)
        {
            // Logs the subclass's pending message, for example the deploy message set in
            // DbDeployTask's constructor.
            _log.Info(CancellationPendingMessage);
            if (CancellationTokenSrc != null)
            {
                CancellationTokenSrc.Cancel();
            }
            else
            {
                workerThread.Abort();
            }
        }
    }
}

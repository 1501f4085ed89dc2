/*
 * Base class for this project's MSBuild tasks. It resolves reporting services from a container,
 * runs the derived Execute either directly or, when AllowCancel is set, on a worker thread that
 * can be stopped, and then disposes the reporting service unless running in the Visual Studio
 * container. ISentry is resolved lazily, so the Visual Studio flag is read from the build engine
 * only when a derived task first uses Sentry. Cancellation comes from MSBuild calling Cancel or
 * from a trigger file in the solution directory, both polled every 100 ms.
 */
namespace RenbeDor.MsBuild
{
    using System;
    using System.Threading;
    using Autofac;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;
    using IO = System.IO;
    using RenbeDor.Analytics;
    using RenbeDor.Licensing;
    using RenbeDor.Properties;

    public abstract class RenbeDorTask : Task, ICancelableTask
    {
        readonly IFurReportingService furReportingService;
        protected readonly IFurReporterFactory factory;
        /// <summary>
        /// Volatile because Cancel writes it on another thread while the polling loop reads it.
        /// </summary>
        private volatile bool _cancel;
        private readonly Lazy<ISentry> _lazySentry;

        protected string CancellationPendingMessage;

        protected abstract void Execute(out bool succeeded);

        protected RenbeDorTask()
            : this(RenbeDorContainer.Instance)
        {
        }

        internal RenbeDorTask(IContainer container)
        {
            furReportingService = container.Resolve<IFurReportingService>();
            factory = container.Resolve<IFurReporterFactory>();
            // Deferred because BuildEngine is assigned by MSBuild after the task is constructed,
            // and IsBuildInsideVisualStudio needs it.
            _lazySentry = new Lazy<ISentry>(() =>
            {
                return container.Resolve<ISentry>(new NamedParameter("BuildingInsideVisualStudio", IsBuildInsideVisualStudio()));
            });
            CancellationPendingMessage = Resources.BuildCancellationPendingMessage;
        }

        public void Cancel()
        {
            _cancel = true;
        }

        [Required]
        public string SolutionDir { get; set; }

        [Required]
        public string ProjectFolder { get; set; }

        [Required]
        public string DatabaseSchemaProviderName { get; set; }

        [Required]
        public string DatabaseName { get; set; }

        public bool AllowCancel { get; set; }

        protected ISentry Sentry => _lazySentry.Value;

        protected void LogError(string message)
        {
            Log.LogError("", "", "", "", 0, 0, 0, 0, message);
        }

        protected void LogWarning(string message, string file = "")
        {
            Log.LogWarning("", "", "", file, 0, 0, 0, 0, message);
        }

        protected void LogMessage(string message)
        {
            Log.LogMessageFromText(message, MessageImportance.High);
        }

        protected void LogVerbose(string message)
        {
            Log.LogMessageFromText(message, MessageImportance.Low);
        }

        public override bool Execute()
        {
            bool succeeded;
            if (AllowCancel)
            {
                ExecuteWithCancellation(out succeeded);
            }
            else
            {
                Execute(out succeeded);
            }
            // Cleanup runs after both the direct and the cancellable path, including a cancelled
            // run, but not when Execute throws.
            Cleanup();
            return succeeded;
        }

        private void ExecuteWithCancellation(out bool executedToCompletion)
        {
            var triggerFile = IO.Path.Combine(SolutionDir, Resources.VisualStudioBuildCancelTriggerFilename);

            var succeeded = true;
            // succeeded starts true and is captured by the lambda, so the worker's result is read
            // only after the thread ends.
            var thread = new Thread(() => Execute(out succeeded));
            thread.Start();
            // Spins to ensure that the thread has actually started before potentially trying to join it, or performing the file check
            while ((thread.ThreadState & System.Threading.ThreadState.Unstarted) != 0) Thread.Sleep(1);
            while (thread.IsAlive)
            {
                // Both cancel sources are checked straight away and then every 100 ms, so a
                // request is seen within about that delay.
                if (_cancel || IO.File.Exists(triggerFile))
                {
                    Log.LogMessageFromText(CancellationPendingMessage, MessageImportance.High);
                    // The task returns false at once without waiting for the aborted worker to
                    // finish.
                    thread.Abort();
                    executedToCompletion = false;
                    return;
                }
                Thread.Sleep(100);
            }
            // Joining after the loop makes sure the worker's write to succeeded is complete before
            // it is read.
            thread.Join();
            executedToCompletion = succeeded;
        }

        private void Cleanup()
        {
            if (!RenbeDorContainer.IsVisualStudioContainer)
            {
                //if this is in process of VS, then we don't want to kill the FUR service until the user closes VS
                furReportingService.Dispose();
            }
        }
        private bool IsBuildInsideVisualStudio()
        {
            // A throwaway settings object is mapped from the MSBuild project only to read the
            // Visual Studio flag.
            var databaseProjectSettings = new DatabaseProjectSettings();
            BuildSettingsMapper.MapMsBuildSettingsToProject(
                ProjectInstanceProvider.GetProjectInstance(BuildEngine), databaseProjectSettings);

            return databaseProjectSettings.BuildingInsideVisualStudio;
        }
    }
}

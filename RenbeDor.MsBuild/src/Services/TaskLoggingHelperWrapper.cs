/*
 * Adapts an MSBuild TaskLoggingHelper to the engine's output and logger contracts. Plain messages
 * go only to MSBuild: detailed ones at Low importance and info at High. Warnings and errors go to
 * MSBuild with an optional file and position. Every error is also written at Info level to a
 * shared log4net logger named MSBuildLogger. Unexpected exceptions are written a second time at
 * Error level with the full exception, so log4net gets two entries for them. HasLoggedErrors reads
 * back from the MSBuild helper, so it counts errors logged through any of these methods.
 */
using System;
using System.Linq;
using log4net;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.MsBuild.Services
{
    public class TaskLoggingHelperWrapper : IBuildOutput, ZalriLio.Versioning.Engine.Api.ILogger, Implementation.ITaskLoggingHelperWrapper
    {
        /// <summary>
        /// This is one logger for all instances, created once in the static constructor.
        /// </summary>
        private static readonly ILog Log4NetLogger;

        static TaskLoggingHelperWrapper()
        {
            Log4NetLogger = LogManager.GetLogger("MSBuildLogger");
        }

        public TaskLoggingHelperWrapper(TaskLoggingHelper taskLoggingHelper)
        {
            MsBuildLogger = taskLoggingHelper;
        }

        private TaskLoggingHelper MsBuildLogger { get; }

        public TaskLoggingHelper Log => MsBuildLogger;

        public bool HasLoggedErrors => MsBuildLogger.HasLoggedErrors;

        public void LogVerbose(string message) => Detailed(message);

        public void LogError(string message) => Error(message);

        /// <summary>
        /// The parameter order differs from Warn, so the arguments are swapped here.
        /// </summary>
        public void LogWarning(string message, string file) => Warn(file, message);

        public void LogMessageFromText(string message, MessageImportance importance) => MsBuildLogger.LogMessageFromText(message, importance);

        public void Detailed(string message)
        {
            MsBuildLogger.LogMessageFromText(message, MessageImportance.Low);
        }

        public void Info(string message)
        {
            MsBuildLogger.LogMessageFromText(message, MessageImportance.High);
        }

        public void Warn(string message)
        {
            // A single space stands in for the file path when none is given.
            Warn(" ", message);
        }

        public void Warn(string filePath, string message)
        {
            MsBuildLogger.LogWarning("", "", "", filePath, 0, 0, 0, 0, message);
        }

        public void Error(string message)
        {
            Error(" ", message);
        }

        public void Error(string filePath, string message, int line = 0, int column = 0)
        {
            // Code, help keyword and end positions stay blank or zero, and only the start line and
            // column are passed.
            MsBuildLogger.LogError("", "", "", filePath, line, column, 0, 0, message);
            Log4NetLogger.Info(string.Format("User error in {0}({1}, {2}): {3}", filePath, line, column, message));
        }

        public void Error(string message, Exception e)
        {
            // Only the exception message is kept here, not its stack trace or inner exceptions.
            var messageWithException = string.Format("{0}: {1}", message, e.Message);
            Error(messageWithException);
        }

        public void UnexpectedException(string message, Exception e, string filePath = null)
        {
            var messageWithException = string.Format("{0}: ", message);
            var ae = e as AggregateException;
            if (ae != null)
            {
                // Flatten unwraps nested aggregates, so two inner failures A and B end up as "msg:
                // A," and then "B" on a new line.
                var exceptions = ae.Flatten().InnerExceptions.Select(x => x.Message);
                messageWithException += string.Join(string.Format(",{0}", Environment.NewLine), exceptions);
            }
            else
            {
                messageWithException += e.Message;
            }

            // A null path falls back to a single space, as in the other error overloads.
            Error(filePath ?? " ", messageWithException);
            // This call hands log4net the whole exception, which the MSBuild text above reduces to
            // messages.
            Log4NetLogger.Error(message, e);
        }
    }
}

namespace RenbeDor.MsBuild.Implementation
{
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    /// <summary>
    /// The task log as the build implementation uses it.
    /// </summary>
    public interface ITaskLoggingHelperWrapper
    {
        TaskLoggingHelper Log { get; }
        bool HasLoggedErrors { get; }
        void LogVerbose(string message);
        void LogError(string message);
        void LogWarning(string message, string file);
        void LogMessageFromText(string message, MessageImportance importance);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenbeDor;
using RenbeDor.Migrations;

namespace ZalriLio.Versioning.Engine.Api
{
    /// <summary>
    /// The tool's log; the MSBuild tasks write it to the build output.
    /// </summary>
    public interface ILogger
    {
        void Detailed(string message);
        void Info(string message);
        void Warn(string message);
        void Warn(string filePath, string message);
        void Error(string message);
        void Error(string filePath, string message, int line = 0, int column = 0);
        void Error(string message, Exception e);
        void UnexpectedException(string message, Exception e, string filePath = null);
    }

    /// <summary>
    /// What a task shows the user while it builds the request and runs.
    /// </summary>
    public interface IBuildOutput
    {
        void Info(string message);
        void Error(string message);
        void UnexpectedException(string message, Exception e, string filePath = null);
    }

    public interface ITaskCanceller
    {
        event EventHandler<EventArgs> Cancelled;
        void Cancel();
    }
}

namespace ZalriLio.Versioning.Engine.Api.Filesystem
{
    /// <summary>
    /// The script folders of a project on disk, as its settings name them.
    /// </summary>
    public class ProjectFileSystemInfo
    {
        private readonly DirectoryInfo _projectRootFolder;
        private readonly DatabaseProjectSettings _settings;

        public ProjectFileSystemInfo(string projectRootFolderFullName, DatabaseProjectSettings settings)
        {
            _projectRootFolder = new DirectoryInfo(projectRootFolderFullName);
            _settings = settings;
        }

        /// <summary>
        /// Every *.sql file under the deploy-once, deploy-changes, pre-/post-deployment and
        /// additional script folders; folders that do not exist give none.
        /// </summary>
        public IEnumerable<FileInfo> GetScriptFiles()
        {
            return new[]
                {
                    _settings.GetDeployOnceSubFolder(_projectRootFolder),
                    _settings.GetDeployChangesSubFolder(_projectRootFolder),
                    _settings.GetPreDeploymentSubFolder(_projectRootFolder),
                    _settings.GetPostDeploymentSubFolder(_projectRootFolder)
                }
                .Concat(_settings.GetAdditionalScriptsSubFolders(_projectRootFolder))
                .SelectMany(MigrationScriptFileHelpers.GetScriptsFromDirectory);
        }
    }
}

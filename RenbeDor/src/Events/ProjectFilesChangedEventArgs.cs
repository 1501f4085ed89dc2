/*
 * Bundles what a file-writing operation produced for its handlers: new and modified files, the
 * settings in use, the generated migration, a flag for applying project migrations and a progress
 * sink. The sequences are kept as given, not copied, so a lazy sequence is evaluated when a
 * handler enumerates it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RenbeDor.Events
{
    /// <summary>
    /// Raised after a sync or revert wrote files into the project.
    /// </summary>
    public class ProjectFilesChangedEventArgs : EventArgs
    {
        /// <summary>
        /// No argument is checked, so any property may be null if the raiser passes null.
        /// </summary>
        public ProjectFilesChangedEventArgs(IProgress<double> progress, IEnumerable<FileInfo> newFiles, IEnumerable<FileInfo> modifiedFiles,
            bool applyMigrationsFromProject, Migration generatedMigration, DatabaseProjectSettings settings)
        {
            Progress = progress;
            NewFiles = newFiles;
            ModifiedFiles = modifiedFiles;
            ApplyMigrationsFromProject = applyMigrationsFromProject;
            GeneratedMigration = generatedMigration;
            Settings = settings;
        }

        public IProgress<double> Progress { get; }
        public IEnumerable<FileInfo> NewFiles { get; }
        public IEnumerable<FileInfo> ModifiedFiles { get; }
        public bool ApplyMigrationsFromProject { get; }
        public Migration GeneratedMigration { get; }
        public DatabaseProjectSettings Settings { get; }
    }
}

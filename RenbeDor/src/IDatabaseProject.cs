/*
 * Describes a database project: its settings, folders, migrations and pending changes, the sandbox
 * and shadow connections, and the sandbox-versus-shadow comparison. Events tell listeners when a
 * compare is about to run, when project files change and when a deployment fails. The two Raise
 * methods fire the last two of these events. Migrations can be looked up by file, or by filename
 * together with a migration id.
 */
using System;
using System.Collections.Generic;
using System.IO;

using RenbeDor.Comparison;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Events;

namespace RenbeDor
{
    public interface IDatabaseProject
    {
        DatabaseProjectSettings Settings { get; set; }
        /// <summary>
        /// PendingChanges is a concrete List while PendingChangesIncluded is an IList.
        /// RemovePendingChange is the method offered for dropping one entry.
        /// </summary>
        System.Collections.Generic.List<RenbeDor.PendingChanges.PendingChange> PendingChanges { get; }
        System.Collections.Generic.IList<RenbeDor.PendingChanges.PendingChange> PendingChangesIncluded { get; }
        IEnumerable<Migration> BaselineMigrations { get; set; }
        bool DidDataCompare { get; set; }
        bool LoadedDataViews { get; set; }
        string Collation { get; }
        SqlDSP SqlDSP { get; }
        string TargetDatabaseName { get; }
        DirectoryInfo ProjectFolder { get; set; }
        DirectoryInfo ProjectRootFolder { get; }
        IConnProperties SandboxDatabaseProperties { get; }
        IConnProperties ShadowDatabaseProperties { get; }
        IDatabaseDifferences SandboxVsShadow { get; set; }
        bool IsFiltered { get; set; }
        /// <summary>
        /// Migrations is a List with MigrationCount alongside. DeployChangeMigrations is a sequence
        /// with its own DeployChangeCount.
        /// </summary>
        List<Migration> Migrations { get; }
        int MigrationCount { get; }
        IEnumerable<Migration> DeployChangeMigrations { get; }
        int DeployChangeCount { get; }
        IEnumerable<DirectoryInfo> MigrationSemVerDirectories { get; }
        /// <summary>
        /// The next, last-folder, last-migration and baseline versions are all SemVersion values,
        /// which can be compared with AssemblyVersion.
        /// </summary>
        SemVersion NextMigrationVersion { get; }
        SemVersion LastFolderVersion { get; }
        SemVersion LastMigrationVersion { get; }
        SemVersion BaselineVersion { get; }
        string PackageVersionString { get; }
        bool IsMigrationVersionAheadOfAssemblyVersion { get; }
        SemVersion AssemblyVersion { get; }
        DirectoryInfo MigrationsDirectory { get; }
        DirectoryInfo DeployChangesDirectory { get; }
        DirectoryInfo DeployChangesUnsupportedDirectory { get; }
        DirectoryInfo SchemaModelDirectory { get; }
        DateTime? LastObjectModification { get; set; }
        bool AnySandboxChangesSelected { get; }
        bool AnyProjectChangesSelected { get; }
        bool AnyChangesPending { get; }
        bool IsProjectEmpty { get; }

        /// <summary>
        /// Carries plain EventArgs. The other two events carry typed arguments and have matching
        /// Raise methods.
        /// </summary>
        event EventHandler<EventArgs> BeforeProjectCompare;
        event EventHandler<ProjectFilesChangedEventArgs> ProjectFilesChanged;
        event EventHandler<DeploymentErrorEventArgs> DeploymentError;

        void RemovePendingChange(RenbeDor.PendingChanges.PendingChange pendingChange);
        IList<FileInfo> GetIntermediateOutputFiles();
        void RaiseProjectFilesChanged(ProjectFilesChangedEventArgs args);
        void RaiseDeploymentError(DeploymentErrorEventArgs args);
        void ResetSelection();
        bool LoadSideBySideDataViews();
        void AddMigration(Migration newMigration);
        /// <summary>
        /// Needs both a filename and a migration id; GetMigrationMatchingFile takes a FileInfo
        /// instead.
        /// </summary>
        Migration GetMatchingMigration(string filename, Guid migrationId);
        Migration GetMigrationMatchingFile(FileInfo migrationFile);
        void SetMigrationBasePath(DirectoryInfo basePath);
        DirectoryInfo GetMigrationFolder();
    }
}

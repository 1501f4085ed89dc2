/*
 * Holds the working state of one database project: where its folders are, how to reach the sandbox
 * and shadow databases, the loaded migrations and the pending changes found by comparing them.
 * Folder locations come from Settings, resolved against ProjectRootFolder, which is the parent of
 * ProjectFolder. Every version property is passed to a SemVerMigrationDirectoriesManager that is
 * given this instance. Pending changes can be filtered, selected and deselected, and data
 * differences are added to them on request from both databases. Events let callers learn about
 * file changes and deployment errors.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using log4net;
using RenbeDor.Comparison;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Events;
using RenbeDor.Extensions;
using RenbeDor.Filesystem;
using RenbeDor.Migrations;
using RenbeDor.PendingChanges;
using RenbeDor.ProgressReporting;
using RenbeDor.TransactSql;

namespace RenbeDor
{
    public class DatabaseProject : IDatabaseProject
    {
        public DatabaseProject(DirectoryInfo projectFolder, string targetDatabaseName,
            IConnProperties sandboxDatabaseProperties, IConnProperties shadowDatabaseProperties, SqlDSP sqlDsp, string collation)
        {
            ProjectFolder = projectFolder;
            SandboxDatabaseProperties = sandboxDatabaseProperties;
            ShadowDatabaseProperties = shadowDatabaseProperties;
            SqlDSP = sqlDsp;
            Collation = collation;
            TargetDatabaseName = targetDatabaseName;
            Migrations = new List<Migration>();
            PendingChanges = new List<PendingChange>();
            Settings = new DatabaseProjectSettings();
            // The manager is built last and receives this instance. Every version property below
            // is passed to it.
            _semVerMigrationDirectoriesManager = new SemVerMigrationDirectoriesManager(this);
        }
        private readonly SemVerMigrationDirectoriesManager _semVerMigrationDirectoriesManager;

        /// <summary>
        /// Set to defaults in the constructor. The factory replaces it before loading migrations,
        /// so code that holds an earlier Settings object will not see the later values.
        /// </summary>
        public DatabaseProjectSettings Settings { get; set; }
        /// <summary>
        /// Static, so one comparison is shared by every project in the process.
        /// LoadSideBySideDataViews only checks whether it is set.
        /// </summary>
        public static IDataComparison SandboxVsShadowData { get; set; }
        public List<PendingChange> PendingChanges {  get; }

        /// <summary>
        /// Returns a new list on each call. Adding to or removing from the result does not change
        /// PendingChanges, but the PendingChange objects in it are the same ones. Changes flagged
        /// IsExcludedByRegex are left out.
        /// </summary>
        public IList<PendingChange> PendingChangesIncluded
        {
            get { return new List<PendingChange>(PendingChanges.Where(x => !x.IsExcludedByRegex)); }
        }

        public IEnumerable<Migration> BaselineMigrations
        {
            get;
            set;
        }

        public bool DidDataCompare
        {
            get;
            set;
        }

        /// <summary>
        /// Set by LoadSideBySideDataViews so that the data differences are added to PendingChanges
        /// only once.
        /// </summary>
        public bool LoadedDataViews
        {
            get;
            set;
        }

        public string Collation { get; }
        public SqlDSP SqlDSP { get; }
        public string TargetDatabaseName { get; }
        public DirectoryInfo ProjectFolder { get; set; }

        /// <summary>
        /// The root project folder, i.e. "MyProject" where the migrations folder would usually be at "MyProject/Migrations"
        /// </summary>
        public DirectoryInfo ProjectRootFolder
        {
            // With the usual layout "MyProject/Migrations", this gives "MyProject", and every
            // *Directory property below is resolved from it.
            get { return ProjectFolder.Parent; }
        }

        public IConnProperties SandboxDatabaseProperties { get; }
        public IConnProperties ShadowDatabaseProperties { get; }
        public IDatabaseDifferences SandboxVsShadow { get; set; }
        public bool IsFiltered { get; set; }

        public event EventHandler<EventArgs> BeforeProjectCompare;
        public event EventHandler<ProjectFilesChangedEventArgs> ProjectFilesChanged;
        public event EventHandler<DeploymentErrorEventArgs> DeploymentError;

        /// <summary>
        /// The change is deselected before it is removed, so any other holder of the same object
        /// sees it as unselected.
        /// </summary>
        public void RemovePendingChange(PendingChange pendingChange)
        {
            pendingChange.Selected = false;

            PendingChanges.Remove(pendingChange);
        }

        public List<Migration> Migrations { get; }

        public int MigrationCount => Migrations.Count;

        /// <summary>
        /// Lazy query over Migrations. It reflects the list as it is when enumerated, not when the
        /// property was read.
        /// </summary>
        public IEnumerable<Migration> DeployChangeMigrations
        {
            get { return Migrations.Where(x => x.MigrationType == MigrationType.DeployChanges); }
        }

        public int DeployChangeCount => Migrations.Count(migr => migr.MigrationType == MigrationType.DeployChanges);

        public IEnumerable<DirectoryInfo> MigrationSemVerDirectories
        {
            get { return _semVerMigrationDirectoriesManager.GetMigrationSemVerDirectoriesOrdered(); }
        }

        public SemVersion NextMigrationVersion
        {
            get
            {
                return _semVerMigrationDirectoriesManager.GetNextMigrationVersion();
            }
        }

        public SemVersion LastFolderVersion
        {
            get
            {
                return _semVerMigrationDirectoriesManager.GetMigrationVersion();
            }
        }

        public SemVersion LastMigrationVersion
        {
            get
            {
                return _semVerMigrationDirectoriesManager.GetLastMigrationVersion();
            }
        }

        /// <summary>
        /// When the manager reports no baseline, the version the next migration would get is used
        /// instead.
        /// </summary>
        public SemVersion BaselineVersion
        {
            get
            {
                return _semVerMigrationDirectoriesManager.GetBaselineVersion() ?? NextMigrationVersion;
            }
        }

        public string PackageVersionString
        {
            get
            {
                if (!Settings.DatabasePackageVersion.Equals("0.0.0.0"))
                {
                    return Settings.DatabasePackageVersion;
                }
                else
                {
                    if (Settings.DeployOnceUseSemver && LastMigrationVersion != null)
                    {
                        return LastMigrationVersion.ToString();
                    }
                    else
                    {
                        return "(undefined)";
                    }
                }
            }
        }

        /// <summary>
        /// False when either version is unknown. For example, folder 2.1.0 against assembly 2.0.0
        /// gives true, and 2.0.0 against 2.0.0 gives false.
        /// </summary>
        public bool IsMigrationVersionAheadOfAssemblyVersion
        {
            get
            {
                SemVersion assemblyVersion = AssemblyVersion;

                if (assemblyVersion == null)
                {
                    return false;
                }

                SemVersion migrationFolderVersion = LastFolderVersion;

                if (migrationFolderVersion == null)
                {
                    return false;
                }

                return migrationFolderVersion > assemblyVersion;
            }
        }

        public SemVersion AssemblyVersion
        {
            get
            {
                // Read again from the project root on every access; nothing is cached.
                return AssemblyVersionReader.GetVersionFromAssemblyInfo(ProjectRootFolder);
            }
        }

        public DirectoryInfo GetMigrationFolder()
        {
            DirectoryInfo migrationFolder;

            // In semver mode the manager chooses the version folder for the next migration.
            // Otherwise every migration goes into the single deploy-once folder.
            if (Settings.DeployOnceUseSemver)
            {
                migrationFolder = _semVerMigrationDirectoriesManager.GetNextFolderToUseForSemVersion();
            }
            else
            {
                migrationFolder = MigrationsDirectory;
            }

            return migrationFolder;
        }

        public Migration GetMigrationMatchingFile(FileInfo migrationFile)
        {
            // Compares full paths without regard to case. The first match wins, and null means no
            // migration uses that file.
            return Migrations.FirstOrDefault(x => x.MigrationFile.FullName.Equals(migrationFile.FullName, StringComparison.OrdinalIgnoreCase));
        }

        public DirectoryInfo MigrationsDirectory
        {
            get
            {
                // Each access builds a new DirectoryInfo from the settings, so callers never share
                // one cached instance.
                return new DirectoryInfo(Settings.GetDeployOnceSubFolder(ProjectRootFolder).FullName);
            }
        }

        public DirectoryInfo DeployChangesDirectory
        {
            get
            {
                return new DirectoryInfo(Settings.GetDeployChangesSubFolder(ProjectRootFolder).FullName);
            }
        }

        public DirectoryInfo DeployChangesUnsupportedDirectory
        {
            get
            {
                return new DirectoryInfo(Settings.GetDeployChangesUnsupportedSubFolder(ProjectRootFolder).FullName);
            }
        }

        public DirectoryInfo SchemaModelDirectory
        {
            get
            {
                return new DirectoryInfo(Settings.GetSchemaModelSubFolder(ProjectRootFolder).FullName);
            }
        }

        public DateTime? LastObjectModification { get; set; }

        /// <summary>
        /// Sets BasePath on every loaded migration. Migration.MigrationSubPath stays null until
        /// this has been called.
        /// </summary>
        public void SetMigrationBasePath(DirectoryInfo basePath)
        {
            foreach (Migration migration in Migrations)
            {
                migration.BasePath = basePath;
            }
        }

        /// <summary>
        /// These checks look only at included changes, so regex-excluded changes never count as
        /// selected or pending.
        /// </summary>
        public bool AnySandboxChangesSelected => PendingChangesIncluded.Any(c => c.Selected && c.Source == ChangeTarget.Sandbox);

        public bool AnyProjectChangesSelected => PendingChangesIncluded.Any(c => c.Selected && c.Source == ChangeTarget.Project);

        public bool AnyChangesPending => PendingChangesIncluded.Any(c => c.Action != ChangeAction.None);

        public bool IsProjectEmpty => MigrationCount == 0;

        public IList<FileInfo> GetIntermediateOutputFiles()
        {
            var intermediateOutputPath = Settings.GetIntermediateOutputPath(ProjectRootFolder);
            // A missing output folder gives an empty list instead of an exception from enumerating
            // it.
            if (!intermediateOutputPath.Exists)
            {
                return new List<FileInfo>();
            }

            // Recursive, so files in nested subfolders are included.
            return intermediateOutputPath.EnumerateFiles("*.*", SearchOption.AllDirectories).ToList();
        }

        public void RaiseProjectFilesChanged(ProjectFilesChangedEventArgs args)
        {
            // With no subscribers the call does nothing.
            if (ProjectFilesChanged != null)
            {
                ProjectFilesChanged(this, args);
            }
        }

        public void RaiseDeploymentError(DeploymentErrorEventArgs args)
        {
            if (DeploymentError != null)
            {
                DeploymentError(this, args);
            }
        }

        public void ResetSelection()
        {
            foreach (PendingChange pendingChange in PendingChanges)
            {
                // Each change works out its own default selection from the excluded-objects
                // setting. Selections made earlier are overwritten.
                pendingChange.SetInitialSelection(Settings.ExcludedObjectsFromSyncRef);
            }
        }

        public bool LoadSideBySideDataViews()
        {
            // Returns false without doing anything if the views were already loaded or no
            // sandbox-vs-shadow data comparison exists.
            if (LoadedDataViews || SandboxVsShadowData == null)
            {
                return false;
            }

            ProgressReporter reporter = new ProgressReporter();
            // Sandbox differences are added with the true flag, then shadow differences with
            // false. Both calls share one progress reporter.
            DataCompareHelpers.AddDataDifferencesToPendingChanges(PendingChanges, SandboxDatabaseProperties.ConnectionString, true,
                reporter);
            DataCompareHelpers.AddDataDifferencesToPendingChanges(PendingChanges, ShadowDatabaseProperties.ConnectionString, false,
                reporter);

            // Set only after both sources have loaded, so a call that throws can be retried.
            LoadedDataViews = true;
            return true;
        }

        // Adds a new Migration to the Migrations collection
        public void AddMigration(Migration newMigration)
        {
            Migrations.Add(newMigration);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        public Migration GetMatchingMigration(string filename, Guid migrationId)
        {
            // Both conditions must hold: the sub path, compared without regard to case, and the
            // exact migration id. A file with the right name but another id gives null.
            return Migrations.FirstOrDefault(x => x.SubPath.Equals(filename, StringComparison.OrdinalIgnoreCase) && x.MigrationId.Equals(migrationId));
        }
    }
}

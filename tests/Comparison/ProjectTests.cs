/*
 * Tests that a comparison project comes back equal after a save and load or a clone, and that it
 * tracks unsaved edits. The constructor gives each test a new temporary folder and Dispose deletes
 * it with its contents. xUnit builds a new instance for each test, so no two tests share a folder.
 * CreateProject moves many settings off their defaults, so the equality checks compare real
 * values.
 */
using System;
using System.IO;
using Xunit;
using ZalriLio.Shared.SQL;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace RenbeDor.Tests.Comparison
{
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// A new GUID in the folder name keeps runs that happen at the same time apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "renbedor-project-" + Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the project file that a test saved inside the
            // folder.
            Directory.Delete(_folder, true);
        }

        private Project CreateProject()
        {
            var project = Project.CreateNew();
            project.DataSource1 = new LiveDatabaseSource { ServerName = "server", DatabaseName = "Sales" };
            project.DataSource2 = new FolderDataSource(_folder);
            // The options differ from the defaults both ways: one option is added and one is
            // removed.
            project.ComparisonOptions = Options.Default.Plus(Options.IgnoreComments).Except(Options.IncludeDependencies);
            project.SCGroupingStyle = GroupingStyle.Flat;
            project.DCGroupingStyle = DataCompareGroupingStyle.Flat;
            project.Direction = SynchronizationDirection.From2To1;
            project.UserNote = "note";
            project.SessionSettings = SessionSettings.IncludeDifferentRecords;
            project.DCOptions = new EngineDataCompareOptions(MappingOptions.IgnoreCase, ComparisonOptions.TrimTrailingSpaces, SqlOptions.DisableKeys, null);
            project.SCDeploymentOptions.BackupOptions.BackupEnabled = true;
            project.SCDeploymentOptions.BackupOptions.Folder = "backups";
            // One recorded table selection gives the project an action list as well.
            project.AddAction(new SelectTableEvent(SelectTableEventAction.SelectItem, "[dbo].[Orders]"));
            return project;
        }

        [Fact]
        public void SavedProjectLoadsEqualAndClean()
        {
            var project = CreateProject();
            // The project file goes inside the test folder, so Dispose cleans it up.
            var file = Path.Combine(_folder, "project.scp");

            project.SaveToDisk(file);
            var loaded = Project.LoadFromDisk(file);

            Assert.True(loaded.Equals(project));
            Assert.Equal(GroupingStyle.Flat, loaded.SCGroupingStyle);
            Assert.False(loaded.Dirty);
            // Re-assigning a value re-checks the project against the state it was loaded in.
            loaded.DataSource1 = loaded.DataSource1;
            Assert.False(loaded.Dirty);
        }

        // Edits made after a save: a SQL option change together with a schema option that
        // changes what is compared still needs a recompare, and clearing no actions keeps the
        // project dirty.
        [Fact]
        public void UnsavedEditsAreKeptAndNeedARecompare()
        {
            var project = CreateProject();
            project.SaveToDisk(Path.Combine(_folder, "project.scp"));

            // DCOptions is changed in place after the save, not replaced.
            project.DCOptions.SqlOptions = SqlOptions.None;
            project.ComparisonOptions = project.ComparisonOptions.Except(Options.IgnoreWhiteSpace);
            Assert.Equal(Project.ProjectChangesEffect.Recompare, project.ChangesEffect);

            project.ClearActions();
            project.ClearActions();
            Assert.True(project.Dirty);
        }

        [Fact]
        public void CloneEqualsOriginal()
        {
            var project = CreateProject();
            var backupOptions = project.SCDeploymentOptions.BackupOptions;
            // The server's default folders; the folder then stays on the native default while SQL Backup is chosen.
            backupOptions.Folder = "";
            backupOptions.UpdateFromDataSource(new BackupServer(), project.DataSource1);
            backupOptions.ProviderOfBackup = BackupProvider.SqlBackup;
            // This is the same folder that BackupServer gives as the native default.
            backupOptions.Folder = "native";

            // Backup options are compared by value, so the clone must copy every field that Equals
            // reads.
            Assert.Equal(backupOptions, backupOptions.Clone());
            Assert.True(Project.DoClone(project).Equals(project));
        }

        /// <summary>
        /// A fake server that returns itself as its backup capabilities: SQL Backup is installed at
        /// version 10. The default folder is "native" for the native provider and "sqb" for any
        /// other.
        /// </summary>
        private class BackupServer : IServerFactory, IServerBackupCapabilities
        {
            public IServerBackupCapabilities CreateServerBackupCapabilities(IDataSource dataSource) => this;
            public SqlBackupLicenseType SqlBackupLicenseType => SqlBackupLicenseType.SqlBackup;
            public int SqlBackupVersion => 10;
            public bool IsSqlBackupInstalled => true;
            public string DefaultBackupFolder(BackupProvider provider) => provider == BackupProvider.Native ? "native" : "sqb";
        }
    }
}

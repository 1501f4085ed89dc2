/*
 * Represents one migration script: its file, raw SQL, parsed T-SQL script, checksum, id and the
 * directories used to work out its relative paths. SaveState tracks its lifecycle. A new file is
 * Unsaved, Save moves it into its directory and marks it Saved, and Cancel marks it None and
 * deletes the file. Relative paths and the containing semver version depend on that state. The
 * migration can also check its script for database references and build the insert statement that
 * records it in the migration log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.Migrations;
using RenbeDor.TransactSql;

namespace RenbeDor
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class Migration : IDisposable
    {
        public Migration()
        {
            // Starts with no parse errors, so IsUnparseable is false until errors are added.
            // Automatic transaction handling is on by default.
            this.Errors = new List<ParseError>();
            this.AutomaticTransactionHandling = true;
        }

        public SqlDSP SqlDsp { get; set; }

        public bool DeployOnceUseSemver { get; set; }

        public IEnumerable<FileInfo> ObjFiles { get; set; }

        public DirectoryInfo ProjectBaseDir { get; set; }
        public TSqlScript MigrationScript { get; set; }

        public DirectoryInfo MigrationDir { get; set; }

        public BooleanExpression Condition { get; set; }

        public MigrationSaveState SaveState { get; set; }

        public MigrationType MigrationType { get; set; }

        public FileInfo MigrationFile { get; set; }

        public string RawSql { get; set; }
        public string ConditionSql { get; set; }

        public bool InlineDependencies { get; set; }

        public IList<ParseError> Errors { get; set; }

        public bool AutomaticTransactionHandling { get; set; }

        public string GetMigrationSubPath(string basePath)
        {
            // A saved migration reports where its file actually is. An unsaved one reports where
            // Save would put it by default, keeping the same file name.
            if (SaveState == MigrationSaveState.Saved)
            {
                return MigrationFile.GetSubPath(basePath);
            }

            var migrationFile = new FileInfo(Path.Combine(DefaultSaveDir.FullName, MigrationFile.Name));
            return migrationFile.GetSubPath(basePath);
        }

        public string SubPath   
        {
            get 
            {  
                // Needs ProjectBaseDir to be set; unlike MigrationSubPath, it has no null guard.
                return GetMigrationSubPath(ProjectBaseDir.FullName); 
            }
        }

        public int? Index { get; set; }

        public string MigrationSubPath
        {
            get
            {
                // BasePath is filled in by DatabaseProject.SetMigrationBasePath. Until then there
                // is no sub path.
                if (this.BasePath == null)
                {
                    return null;
                }

                return GetMigrationSubPath(this.BasePath.FullName);
            }
        }

        public bool IsUnparseable => Errors.Count != 0;

        public bool UsingStaticId { get; set; }

        public bool IsMetaDataLoadedOnly { get; set; }

        public string Checksum { get; set; }

        public Guid MigrationId { get; set; }

        
        /// <summary>
        /// A null log entry means the migration has not been deployed, which gives false. Otherwise
        /// the checksums are compared without regard to case, so "AB12" and "ab12" count as
        /// unchanged.
        /// </summary>
        public bool GetIsModifiedSinceDeployment(__MigrationLog appliedMigr)
        {
            if (appliedMigr != null && !Checksum.Equals(appliedMigr.script_checksum, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        internal DirectoryInfo BasePath;

        public void Cancel()
        {
            // Only an unsaved migration can be cancelled. A saved file is never deleted here.
            if (SaveState == MigrationSaveState.Unsaved)
            {
                try
                {
                    // The state changes before the delete, and any exception from the delete is
                    // discarded. The migration reads as cancelled even if the file could not be
                    // removed.
                    SaveState = MigrationSaveState.None;

                    if (MigrationFile.Exists)
                    {
                        MigrationFile.Delete();
                    }
                }
                catch { }
            }
        }

        public bool IsCancelled
        {
            get { return SaveState == MigrationSaveState.None; }
        }

        public void Save(DirectoryInfo targetDir = null)
        {
            // A second Save, or a Save after Cancel, throws instead of moving the file again.
            if (SaveState != MigrationSaveState.Unsaved)
            {
                throw new Exception("Migration is already saved: " + MigrationFile.FullName);
            }
            if (targetDir == null)
            {
                targetDir = DefaultSaveDir;
            }

            // The target folder is created on demand, so the first migration in a new version
            // folder can be saved.
            if (!targetDir.Exists)
            {
                targetDir.Create();
            }

            MigrationFile.MoveTo(Path.Combine(targetDir.FullName, MigrationFile.Name));
            SaveState = MigrationSaveState.Saved;
        }

        public DirectoryInfo DefaultSaveDir
        {
            get { return MigrationScriptFileHelpers.GetLastMigrationDir(this.MigrationDir, this.DeployOnceUseSemver); }
        }

        /// <summary>
        /// Prefix taken from the current file name, so it changes if the file is renamed.
        /// </summary>
        internal string FilePrefix
        {
            get { return MigrationScriptFileHelpers.GetFilePrefix(this.MigrationFile.Name); }
        }

        internal void CheckDatabaseReferences(string databaseName, TaskLoggingHelper logger, bool buildOptionSkipThreePartNameCheck)
        {
            // The three-part-name check can be turned off by a build option; the USE statement
            // check below cannot.
            if (!buildOptionSkipThreePartNameCheck)
            {
                TSqlDatabaseReferenceFinder.SearchForDatabaseReferences(databaseName,
                    this.MigrationScript.ScriptTokenStream, logger, this.MigrationFile);
            }

            // always check for use statements
            TSqlUseStatementFinder.SearchForUseStatements(databaseName, this.MigrationScript.ScriptTokenStream, logger,
                this.MigrationFile);

        }

        internal InsertStatement CreateMigrationLogInsertStatement(string migrationLogSchemaName, string migrationLogTableName, SqlDSP sqlDsp, bool useSemver, bool deployed, BooleanExpression migrationCondition = null, bool markAsImported = false)
        {
            var migrationId = this.MigrationId;
            var checksum = this.Checksum;
            // ContainingVersion and the script file name are worked out now, so the log row
            // reflects the file's current folder and save state.
            var containingVersion = this.ContainingVersion;
            var scriptFilename = this._GetScriptFilename(useSemver);

            return MigrationLogStatementGenerator.CreateMigrationLogInsertStatement(
                migrationLogSchemaName, migrationLogTableName, sqlDsp, deployed, migrationCondition, markAsImported, migrationId,
                checksum, scriptFilename, containingVersion);
        }

        public void MoveScriptToDirectory(DirectoryInfo newDir)
        {
            // MigrationDir is updated first, so DefaultSaveDir changes to follow the new directory
            // even when no rename happens.
            this.MigrationDir = newDir;

            string migrationScriptFileName =
                MigrationScriptFileHelpers.GetNextMigrationScriptFileName(newDir, null, this.DeployOnceUseSemver);

            var possibleNewLocation = new FileInfo(Path.Combine(this.MigrationFile.DirectoryName, migrationScriptFileName));

            // The file is moved only if the computed path differs from its current one, compared
            // without regard to case, so an unchanged name causes no file operation.
            if (!this.MigrationFile.FullName.Equals(possibleNewLocation.FullName, StringComparison.OrdinalIgnoreCase))
            {
                this.MigrationFile.MoveTo(possibleNewLocation.FullName);
            }
        }

        internal SemVersion ContainingVersion
        {
            get
            {
                // Unsaved files and non-semver projects have no containing version.
                if (this.SaveState == MigrationSaveState.Unsaved || !this.DeployOnceUseSemver)
                {
                    // only want to check after migration has been saved
                    return null;
                }

                SemVersion version;
                // The parent folder's name must parse as a version. For example, a file under
                // "1.2.0" gives 1.2.0, and a file under "Migrations" gives null.
                if (!SemVersion.TryParse(this.MigrationFile.Directory.Name, out version))
                {
                    return null;
                }

                return version;
            }
        }

        public string GetSqlString(bool reparseFromSqlBuilder = true)
        {
            // When true, the text is rebuilt from the parsed token stream, so it depends on
            // MigrationScript. When false, the stored RawSql is returned as it is.
            if (reparseFromSqlBuilder)
            {
                // reassemble Sql from the tokens
                var sb = new StringBuilder();
                foreach (var token in MigrationScript.ScriptTokenStream)
                {
                    sb.Append(token.Text);
                }
                return sb.ToString();
            }
            return RawSql;
        }

        private string _GetScriptFilename(bool useSemver)
        {
            // Without semver only the bare file name is logged. With semver the sub path from
            // ProjectBaseDir is logged, which includes the version folder.
            if (!useSemver)
            {
                return this.MigrationFile.Name;
            }

            return this.SubPath;
        }

        public void Dispose()
        {
        }
    }
}

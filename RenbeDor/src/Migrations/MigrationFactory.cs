/*
 * Builds Migration objects in two ways. One wraps an existing script file marked as saved and
 * hands it to MigrationLoader for loading. The other creates an unsaved migration with a fresh id
 * for a project. New migrations take their script path from MigrationScriptFileHelpers, which
 * places it in the temp directory under the next numbered name for the project's migration folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Utilities;
using RenbeDor.Entities;

namespace RenbeDor.Migrations
{
    public static class MigrationFactory
    {
        /// <summary>
        /// Creates and loads a migration for storing in current state.
        /// </summary>
        public static Migration CreateAndLoadMigration(FileInfo file, DirectoryInfo projectBaseDir, bool emptyFile, bool metaDataOnly, TaskLoggingHelper logger, SqlDSP sqlDsp, bool deployOnceUseSemver, MigrationType migrationType, IEnumerable<FileInfo> objFiles, bool fixMetadata = false, int? migrIdx = null)
        {
            // The migration directory comes from the file itself, so a script in a nested
            // subfolder keeps that subfolder as its directory.
            Migration migr = new Migration()
            {
                SaveState = MigrationSaveState.Saved,
                ObjFiles = objFiles,
                MigrationFile = file,
                MigrationDir = file.Directory,
                SqlDsp = sqlDsp,
                MigrationType = migrationType,
                DeployOnceUseSemver = deployOnceUseSemver,
                ProjectBaseDir = projectBaseDir
            };

            // The loader fills the migration in place; the flags and the optional index are passed
            // through unchanged.
            MigrationLoader.Load(migr, emptyFile, metaDataOnly, logger, sqlDsp, false, fixMetadata, migrIdx);
            return migr;
        }

        /// <summary>
        /// Creates a new unsaved migration based on the given dir.
        /// </summary>
        /// <param name="dir">The dir from which to derive the script.</param>
        /// <returns>The temp migration created.</returns>
        private static Migration _createNewMigration(DirectoryInfo dir, DirectoryInfo projectBaseDir, SqlDSP sqlDsp, MigrationType migrationType, bool deployOnceUseSemver)
        {
            // No file is excluded when numbering, so the name follows the last migration currently
            // under dir; ObjFiles starts as an empty list rather than null.
            var newMigr = new Migration()
            {
                SaveState = MigrationSaveState.Unsaved,
                MigrationId = Guid.NewGuid(),
                MigrationDir = dir,
                MigrationFile = MigrationScriptFileHelpers.CreateMigrationScriptFile(dir, null, deployOnceUseSemver),
                MigrationType = migrationType,
                SqlDsp = sqlDsp,
                DeployOnceUseSemver = deployOnceUseSemver,
                ProjectBaseDir = projectBaseDir,
                ObjFiles = new List<FileInfo>()
            };
            
            return newMigr;
        }

        public static Migration CreateNewMigrationFromProject(IDatabaseProject databaseProject, MigrationType migrationType)
        {
            Migration temp = _createNewMigration(databaseProject.GetMigrationFolder(),
                databaseProject.ProjectRootFolder, databaseProject.SqlDSP, migrationType, databaseProject.Settings.DeployOnceUseSemver);

            // A file already sitting at the computed temp path is removed, so the new migration
            // starts with no script on disk.
            if (File.Exists(temp.MigrationFile.FullName))
            {
                temp.MigrationFile.Delete();
            }
           
            return temp;
        }
    }
    }

/*
 * Builds DatabaseProject instances after checking that the SQL Server platform is supported.
 * Building from a project file puts the project folder at that file's declarations subfolder. It
 * then installs the caller's settings and loads the migrations, in that order. An MSBuild
 * evaluation can also be turned into a project with no database connections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using Microsoft.Build.Evaluation;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.Migrations;

namespace RenbeDor
{
    public static class DatabaseProjectFactory
    {
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Fixed collation given to every project built from a project file. It does not come from
        /// the caller.
        /// </summary>
        private const string ProjectCollation = "Latin1_General_CI_AS";


        // Create a project from the project folder
        public static DatabaseProject CreateDatabaseProject(string targetDatabaseName, DirectoryInfo projectFolder,
            IConnProperties sandboxDatabaseProperties, IConnProperties shadowDatabaseProperties, SqlDSP sqlDsp, string collation)
        {
            // Only the listed platforms pass. Any other SqlDSP value throws, and the message
            // includes that value.
            switch(sqlDsp)
            {
                case SqlDSP.Sql90:
                case SqlDSP.Sql100:
                case SqlDSP.Sql110:
                case SqlDSP.Sql120:
                case SqlDSP.Sql130:
                case SqlDSP.SqlAzure:
                case SqlDSP.SqlAzureV12:
                    break;
                default:
                    throw new Exception(String.Format("Unsupported version of SQL Server specified: {0}", sqlDsp));
            }

            log.Debug("Creating Database Project for Folder '" + projectFolder.FullName + "'");

            return new DatabaseProject(projectFolder, targetDatabaseName, sandboxDatabaseProperties, shadowDatabaseProperties, sqlDsp, collation);
        }

		public static DatabaseProject CreateDatabaseProjectFromVsProj(IFileInfo projectFile, IConnProperties sandboxDatabaseProperties, IConnProperties shadowDatabaseProperties, SqlDSP sqlDsp, DatabaseProjectSettings settings, IEnumerable<FileInfo> fileFilter = null, bool fixMetadata = false)
        {
            // The project folder is the declarations subfolder next to the project file, so the
            // project's ProjectRootFolder is the project file's own directory.
            string projectFolderPath = Path.Combine(projectFile.Directory.FullName, SchemaObjectDirectoryProvider.DeclarationSubFolderName);
            DirectoryInfo projectFolder = new DirectoryInfo(projectFolderPath);

            // With no sandbox connection, the target name becomes the placeholder
            // "DummyTargetDatabase" so that construction still succeeds.
            DatabaseProject databaseProject = CreateDatabaseProject(sandboxDatabaseProperties != null ? sandboxDatabaseProperties.DatabaseName : "DummyTargetDatabase", projectFolder, sandboxDatabaseProperties, shadowDatabaseProperties, sqlDsp, ProjectCollation);

            // Assigned before the migrations are loaded, so the loader receives a project holding
            // the caller's settings, not the constructor defaults.
            databaseProject.Settings = settings;

            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, fileFilter: fileFilter, fixMetaData: fixMetadata);

            return databaseProject;
        }

        public static DatabaseProject GetDisconnectedProjectFromMSBuildEvaluation(Project msbuildProj)
        {
            var settings = BuildSettingsMapper.MapMsBuildSettingsToProject(msbuildProj);

            // Both connections are null and the platform is fixed to Sql120. No file filter is
            // applied, so every migration file is loaded.
            return CreateDatabaseProjectFromVsProj(new FileInfoWrapper(new FileInfo(msbuildProj.FullPath)), null, null, SqlDSP.Sql120, settings, null);
        }

    }
}

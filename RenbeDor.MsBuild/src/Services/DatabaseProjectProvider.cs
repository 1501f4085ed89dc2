/*
 * Builds a database project from a project folder and an MSBuild project instance. The folder is
 * resolved to a schema-object subdirectory, and settings are loaded from the project instance. The
 * subdirectory, the settings and both connections then go to the injected factory, whose result is
 * returned as is. The provider keeps no state beyond its two injected collaborators, so one
 * instance can serve repeated calls.
 */
using System.IO;
using Microsoft.Build.Execution;
using RenbeDor.MsBuild.Contracts;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings;
using ZalriLio.Versioning.Core.VersioningProject;
using RenbeDor.Filesystem;

namespace RenbeDor.MsBuild.Services
{
    internal class DatabaseProjectProvider : IDatabaseProjectProvider
    {
        private readonly IDatabaseProjectFactory _databaseProjectFactory;
        private readonly IMsBuildSettingsLoader _msBuildSettingsLoader;

        public DatabaseProjectProvider(IDatabaseProjectFactory databaseProjectFactory,
            IMsBuildSettingsLoader msBuildSettingsLoader)
        {
            _databaseProjectFactory = databaseProjectFactory;
            _msBuildSettingsLoader = msBuildSettingsLoader;
        }

        public IDatabaseProject CreateDatabaseProject(string projectFolder,
            DatabaseConnectionInfo targetConnection,
            DatabaseConnectionInfo shadowConnection,
            ProjectInstance projectInstance)
        {
            DirectoryInfo schemaObjectDirInfo = SchemaObjectDirectoryProvider.GetSchemaObjectSubDir(projectFolder);
            DatabaseProjectSettings projectSettings = _msBuildSettingsLoader.LoadSettings(projectInstance);
            // The connections are passed through unchanged. The final empty string is a fixed
            // argument on every call.
            return _databaseProjectFactory.CreateDatabaseProject(schemaObjectDirInfo, targetConnection, shadowConnection, projectSettings, "");
        }
    }
}

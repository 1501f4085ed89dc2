/*
 * Connects the MSBuild project to the database project model. It reads evaluated properties, holds
 * per-database connection parameters, and finds the project instance through the build engine. It
 * also maps the instance's properties to DatabaseProjectSettings, checks that every script file on
 * disk is in the project, and creates the database project. MsBuildVersioningProjectModule
 * registers these services with Autofac. MsBuildDatabaseProjectFactory reads the DSP property of
 * the current project instance to choose the SQL platform, then attaches the loaded settings to
 * the project it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using RenbeDor;
using RenbeDor.Entities;
using RenbeDor.TransactSql;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Validation;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
    /// <summary>
    /// Reads the evaluated properties of the MSBuild project; an undefined property gives null.
    /// </summary>
    public class ProjectPropertyRetriever
    {
        /// <summary>
        /// The lookup is supplied by the caller, so the retriever adds no caching or defaults of
        /// its own.
        /// </summary>
        private readonly Func<string, string> _getEvaluatedProperty;

        public ProjectPropertyRetriever(Func<string, string> getEvaluatedProperty)
        {
            _getEvaluatedProperty = getEvaluatedProperty;
        }

        public string GetProperty(string name)
        {
            // Whatever the lookup returns, null included, is passed back unchanged.
            return _getEvaluatedProperty(name);
        }
    }

    /// <summary>
    /// The connection pieces a task was given for one database.
    /// </summary>
    public class DatabaseConnectionParameters
    {
        /// <summary>
        /// Values are stored as given; the connection code treats null and empty strings alike as
        /// unset.
        /// </summary>
        public DatabaseConnectionParameters(string server, string database, string userName, string password, string connectionString)
        {
            Server = server;
            Database = database;
            UserName = userName;
            Password = password;
            ConnectionString = connectionString;
        }

        public string Server { get; }
        public string Database { get; }
        public string UserName { get; }
        public string Password { get; }
        public string ConnectionString { get; }
    }

    public interface IProjectInstanceProvider
    {
        ProjectInstance GetProjectInstance(IBuildEngine buildEngine);
    }

    internal class MsBuildProjectInstanceProvider : IProjectInstanceProvider
    {
        public ProjectInstance GetProjectInstance(IBuildEngine buildEngine)
        {
            // Puts the static ProjectInstanceProvider behind the interface, so the factory and the
            // build performer can receive it by injection.
            return ProjectInstanceProvider.GetProjectInstance(buildEngine);
        }
    }
}

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
    public interface IMsBuildSettingsLoader
    {
        DatabaseProjectSettings LoadSettings(ProjectInstance projectInstance);
    }

    internal class MsBuildSettingsLoader : IMsBuildSettingsLoader
    {
        public DatabaseProjectSettings LoadSettings(ProjectInstance projectInstance)
        {
            // A new settings object starts at its defaults, and the mapper fills it from the
            // project instance's properties.
            var settings = new DatabaseProjectSettings();
            BuildSettingsMapper.MapMsBuildSettingsToProject(projectInstance, settings);
            return settings;
        }
    }
}

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Validation
{
    public interface IMigrationInclusionValidator
    {
        void VerifyAllScriptFilesIncluded(string[] scripts, ProjectFileSystemInfo projectFileSystemInfo);
    }

    /// <summary>
    /// Throws for the first script on disk that is not among the project's scripts (full paths,
    /// any letter case).
    /// </summary>
    internal class ScriptFileInclusionValidator : IMigrationInclusionValidator
    {
        public void VerifyAllScriptFilesIncluded(string[] scripts, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Project paths are made full, resolved against the process's current directory, and
            // compared ignoring case. So with C:\Proj as the current directory, Migrations\001.sql
            // matches C:\PROJ\Migrations\001.sql found on disk. A null array counts as an empty
            // project, so any script on disk fails the check.
            var scriptsInProject = new HashSet<string>((scripts ?? new string[0]).Select(Path.GetFullPath), StringComparer.OrdinalIgnoreCase);
            // FirstOrDefault stops at the first unlisted file, so each run reports at most one
            // excluded script.
            var excludedScript = projectFileSystemInfo.GetScriptFiles().FirstOrDefault(file => !scriptsInProject.Contains(file.FullName));

            if (excludedScript != null)
            {
                // The plain Exception starts with the file's full path, so the build output names
                // the offending script.
                throw new Exception(excludedScript.FullName + ": This script is excluded from the project. Please either remove the file from disk or add it into the project.");
            }
        }
    }
}

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Container
{
    /// <summary>
    /// The services the tasks use to read the MSBuild project and make the database project.
    /// </summary>
    public class MsBuildVersioningProjectModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Autofac's default lifetime applies to every registration here, so each resolve makes
            // a new instance.
            builder.RegisterType<DatabaseConnectionInfoFactory>().As<IDatabaseConnectionInfoFactory>();
            builder.RegisterType<ConnectionDetailsProvider>().As<IConnectionDetailsProvider>();
            builder.RegisterType<MsBuildProjectInstanceProvider>().As<IProjectInstanceProvider>();
            // The resolving scope must supply the factory's IBuildEngine, since this module
            // registers none.
            builder.RegisterType<MsBuildDatabaseProjectFactory>().As<IDatabaseProjectFactory>();
            builder.RegisterType<MsBuildSettingsLoader>().As<IMsBuildSettingsLoader>();
            builder.RegisterType<ScriptFileInclusionValidator>().As<IMigrationInclusionValidator>();
        }
    }
}

namespace ZalriLio.Versioning.Core.VersioningProject
{
    public interface IDatabaseProjectFactory
    {
        IDatabaseProject CreateDatabaseProject(DirectoryInfo schemaObjectDir, DatabaseConnectionInfo target, DatabaseConnectionInfo shadow, DatabaseProjectSettings settings, string collation);
    }

    /// <summary>
    /// Makes the project with the SQL platform the MSBuild project's DSP property names; without
    /// a target connection the target name is a placeholder.
    /// </summary>
    internal class MsBuildDatabaseProjectFactory : IDatabaseProjectFactory
    {
        private readonly IBuildEngine _buildEngine;
        private readonly IProjectInstanceProvider _projectInstanceProvider;

        public MsBuildDatabaseProjectFactory(IBuildEngine buildEngine, IProjectInstanceProvider projectInstanceProvider)
        {
            _buildEngine = buildEngine;
            _projectInstanceProvider = projectInstanceProvider;
        }

        public IDatabaseProject CreateDatabaseProject(DirectoryInfo schemaObjectDir, DatabaseConnectionInfo target, DatabaseConnectionInfo shadow, DatabaseProjectSettings settings, string collation)
        {
            // The platform is taken from the DSP property of the current project instance each
            // time a project is created.
            var sqlDsp = SqlDSPProvider.GetSqlDSPFromSchemaProviderName(_projectInstanceProvider.GetProjectInstance(_buildEngine).GetPropertyValue("DSP"));
            // With no target, the name falls back to DummyTargetDatabase and the target connection
            // is null; a null shadow likewise gives a null shadow connection.
            var databaseProject = DatabaseProjectFactory.CreateDatabaseProject(target != null ? target.DatabaseName : "DummyTargetDatabase", schemaObjectDir,
                target?.ToConnProperties(DatabaseType.Target), shadow?.ToConnProperties(DatabaseType.Shadow), sqlDsp, collation);
            // Settings are assigned after creation, replacing whatever settings the created
            // project had.
            databaseProject.Settings = settings;
            return databaseProject;
        }
    }
}

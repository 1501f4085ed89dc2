/*
 * Contract for building a database project from a folder, a target and a shadow connection, and an
 * MSBuild project instance.
 */
using Microsoft.Build.Execution;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;

namespace RenbeDor.MsBuild.Contracts
{
    public interface IDatabaseProjectProvider
    {
        IDatabaseProject CreateDatabaseProject(string projectFolder,
            DatabaseConnectionInfo targetConnection,
            DatabaseConnectionInfo shadowConnection,
            ProjectInstance projectInstance);
    }
}

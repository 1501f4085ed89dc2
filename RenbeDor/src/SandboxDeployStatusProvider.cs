/*
 * Reports whether a sandbox database has pending deployment work. It returns false when the
 * project has no sandbox properties, and otherwise true whenever the unapplied-migration check
 * yields a deploy type other than None.
 */
using RenbeDor.Comparison;
using RenbeDor.Entities;
using RenbeDor.Migrations;

namespace RenbeDor
{
    public static class SandboxDeployStatusProvider
    {
        public static bool IsSandboxDeployPending(IDatabaseProject databaseProject)
        {
            if (databaseProject.SandboxDatabaseProperties == null)
                return false;

            DeployType deployType;

            // Only the out deploy type is used, and the list of migrations that the call returns
            // is discarded.
            UnappliedMigrationProvider.GetUnappliedMigrations(databaseProject.Migrations,
                databaseProject.SandboxDatabaseProperties, databaseProject,
                null, out deployType);

            return deployType != DeployType.None;
        }
    }
}

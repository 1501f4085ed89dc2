/*
 * Generates a patch script for one migration against the sandbox database into a temporary file,
 * then executes that file on the sandbox; the imported flag passes straight to the patch
 * generator.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RenbeDor.Entities;

namespace RenbeDor.Services
{
    public static class MarkAsDeployedService
    {
        public static void MarkAsDeployed(Migration migration, IDatabaseProject databaseProject, bool imported)
        {
            // The same single migration serves as both the migrations to apply and the working
            // set.
            var migrationsToApply = new List<Migration>{migration};
            var workingMigrations = new List<Migration>(migrationsToApply);

            // GetTempFileName creates an empty file on disk, so the finally block removes it
            // whether generation and execution succeed or throw.
            var tempFileName = new FileInfo(Path.GetTempFileName());
            try
            {
                GeneratePatchService.GeneratePatchScript(migrationsToApply, imported, databaseProject, workingMigrations, 
                    databaseProject.SandboxDatabaseProperties.DatabaseName, databaseProject.SandboxDatabaseProperties, databaseProject.Settings.BuildTeamCityMessage(), false, false, tempFileName, null);
                SqlCmdExecutor.ExecuteSqlCmdScriptIfNoErrors(databaseProject,
                    databaseProject.SandboxDatabaseProperties, 
                    tempFileName, 
                    string.Empty,
                    null,
                    default(CancellationToken));
            }
            finally
            {
                if (tempFileName.Exists)
                {
                    tempFileName.Delete();
                }
            }
        }
    }
}

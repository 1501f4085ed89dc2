using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Utilities;
using RenbeDor.Scripts;

namespace RenbeDor.Services
{
    /// <summary>
    /// Validates migration scripts and reports on them through the build log.
    /// </summary>
    public static class VerifyService
    {
        /// <summary>
        /// Checks the selected script files, gives feedback on their status
        /// </summary>
        /// <param name="databaseProject">The database project with the migrations in</param>
        /// <param name="inputScriptFileFilter">The list of file to check. If none are supplied, all migrations for the project will be examined.</param>
        /// <param name="taskLoggingHelper">A helper for logging messages directly to the Output window</param>
        public static void VerifyProjectScripts(IDatabaseProject databaseProject, IList<FileInfo> inputScriptFileFilter, TaskLoggingHelper taskLoggingHelper)
        {
            // When verifying just a few files, we only provide information for them.
            // When verifying the entire project, we need the extra information.

            var filteredMigrations = _getFilteredMigrations(databaseProject.Migrations, inputScriptFileFilter);

            // An empty filter, or a filter that matches no migration, falls back to checking every
            // migration in the project.
            var migrationsToCheck = filteredMigrations.Count == 0 ? databaseProject.Migrations.ToList() : filteredMigrations;
            var allProjectMigrations = databaseProject.Migrations.ToList();

            if (taskLoggingHelper != null && databaseProject.Settings.DeployOnceUseSemver)
            {
                VersionInformationLogger.WriteVersionInformation(databaseProject, taskLoggingHelper);
            }

            if (migrationsToCheck.Any())
            {
                MigrationValidator.ValidateAndLogMigrations(migrationsToCheck, databaseProject.IsFiltered, databaseProject, taskLoggingHelper);
                // Inclusion is always checked against the whole project, even when only a few
                // files were selected.
                MigrationInclusionValidator.VerifyAllMigrationsIncluded(allProjectMigrations, databaseProject, taskLoggingHelper);
            }
        }

        private static IList<Migration> _getFilteredMigrations(IEnumerable<Migration> migrations, IEnumerable<FileInfo> scriptFileFilter)
        {
            var fileNames = scriptFileFilter.Select(o => o.FullName);
            // The HashSet's default comparer is case-sensitive ordinal. Paths that differ only in
            // letter case will not match a migration.
            var uniqueFileNames = new HashSet<string>(fileNames);
            return migrations.Where(migr => uniqueFileNames.Contains(migr.MigrationFile.FullName)).ToList();
        }

    }
}

/*
 * Confirms that every migration file is also listed in the project's None items, comparing full
 * paths without regard to case. Each missing file is logged as an error, or raises an exception
 * when no logger is given.
 */
using Microsoft.Build.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace RenbeDor.Scripts
{
    public static class MigrationInclusionValidator
    {
        public static void VerifyAllMigrationsIncluded(IEnumerable<Migration> migrations, IDatabaseProject databaseProject, TaskLoggingHelper logger)
        {
            // Paths are lower-cased here and again at lookup, so the set comparison ignores case.
            var filesInProject = new HashSet<string>(databaseProject.Settings.None.Select(o => o.GetMetadata("FullPath").ToLowerInvariant()));

            foreach (var migration in migrations)
            {
                var migrationFile = migration.MigrationFile;
                var migrationFullPath = migrationFile.FullName;
                if (!filesInProject.Contains(migrationFullPath.ToLowerInvariant()))
                {
                    var errorMessage = "This script is excluded from the project. Please either remove the file from disk or add it into the project.";
                    if (logger != null)
                    {
                        logger.LogError("", "", "", migrationFullPath, 0, 0, 0, 0, errorMessage);
                    }
                    else
                    {
                        // Without a logger, the first missing file stops the check, so later ones
                        // go unreported.
                        throw new System.Exception("Error in migration " + migrationFile.Name + "': " + errorMessage);
                    }
                }                
            }

        }
    }
}

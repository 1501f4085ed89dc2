/*
 * Two extension checks over a migration sequence: one is true when at least one migration has type
 * DeployOnce, the other when any migration is flagged unparseable.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Entities;

namespace RenbeDor.Migrations
{
    public static class MigrationListHelpers
    {
        public static bool HasIncrementalMigrations(this IEnumerable<Migration> migrations)
        {
            return migrations.Count(x => (x.MigrationType == MigrationType.DeployOnce)) != 0;
        }

        public static bool HasUnparseableMigrations(this IEnumerable<Migration> migrations)
        {
            return migrations.Any(x => x.IsUnparseable);
        }
    }
}

/*
 * Picks the project migrations whose MigrationId appears among the applied log rows' migration_id
 * values, keeping project order; checksums and other fields are not compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Migrations;

namespace RenbeDor.Baseline
{
    public static class ProjectBaselineHelpers
    {
        public static IList<Migration> GetProjectBaselineForTarget(IEnumerable<Migration> projectMigrations, IEnumerable<__MigrationLog> appliedDBMigrations)
        {
            // A hash set gives constant-time lookups per project migration, and repeated log rows
            // for one id collapse into one entry.
            var appliedMigrationIds = new HashSet<Guid>(appliedDBMigrations.Select(o => o.migration_id));

            return projectMigrations.Where(o => appliedMigrationIds.Contains(o.MigrationId)).ToList();
        }
    }
}

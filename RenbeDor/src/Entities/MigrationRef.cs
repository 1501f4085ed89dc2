using System;

namespace RenbeDor.Entities
{
    /// <summary>
    /// A migration named by its ID in the project settings (DeployChangesExecutionOrder).
    /// </summary>
    public class MigrationRef
    {
        public MigrationRef(string migrationRefString)
        {
            MigrationId = Guid.Parse(migrationRefString.Trim());
            MigrationRefString = migrationRefString.Trim();
        }

        public Guid MigrationId { get; }

        public string MigrationRefString { get; }
    }
}

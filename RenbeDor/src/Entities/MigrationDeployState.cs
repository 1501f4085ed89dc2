namespace RenbeDor.Entities
{
    /// <summary>
    /// The value of the migration log's deployed column.
    /// </summary>
    public enum MigrationDeployState
    {
        NotDeployed = 0,
        Deployed = 1,
        Imported = 2
    }
}

/*
 * Deployment kinds, from creating or rebuilding a database to incremental or build-only runs.
 */
namespace RenbeDor.Entities
{
    public enum DeployType
    {
        CreateNewDatabase,
        BaselineExistingDatabase,
        DropAndRebuild,
        DropAndRebuildForDbChanges,
        BuildOnly,
        Incremental,
        None
    }
}

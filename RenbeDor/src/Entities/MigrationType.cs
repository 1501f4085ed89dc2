/*
 * Three migration kinds: deploy once, deploy changes, and ad hoc.
 */
namespace RenbeDor.Entities
{
    public enum MigrationType
    {
        DeployOnce,
        DeployChanges,
        AdHoc
    }
}

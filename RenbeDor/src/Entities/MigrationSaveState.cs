/*
 * Whether a migration is saved or unsaved, with None as a third state.
 */
namespace RenbeDor.Entities
{
    public enum MigrationSaveState
    {
        Unsaved,
        Saved,
        None
    }
}

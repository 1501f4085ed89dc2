/*
 * Product usage events; FurReportingService sends each name hyphenated, as in "project-loaded".
 */
namespace RenbeDor.Analytics
{
    public enum PurEvent
    {
        ProjectLoaded,
        MigrationScriptUpdated,
        ProgrammableObjectUpdated,
        ProjectBuilt,
        BuildStarted,
        BuildRequested
    }
}

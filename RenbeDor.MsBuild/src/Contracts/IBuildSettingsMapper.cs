/*
 * Contract for turning an MSBuild project instance into database project settings.
 */
using Microsoft.Build.Execution;

namespace RenbeDor.MsBuild.Contracts
{
    public interface IBuildSettingsMapper
    {
        DatabaseProjectSettings MapMsBuildSettingsToProject(ProjectInstance projectInstance);
    }
}

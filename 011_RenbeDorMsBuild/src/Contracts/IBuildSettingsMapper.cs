using Microsoft.Build.Execution;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace RenbeDor.MsBuild.Contracts
{
    /// <summary>
    /// Turns the properties of a loaded MSBuild project into database project settings.
    /// </summary>
    public interface IBuildSettingsMapper
    {
        DatabaseProjectSettings MapMsBuildSettingsToProject(ProjectInstance projectInstance);
    }
}

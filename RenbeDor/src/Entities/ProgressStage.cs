/*
 * Stages of a long-running operation. Most stages carry a Description attribute holding their
 * status text, and None has an empty one.
 */
using System.ComponentModel;

namespace RenbeDor.Entities
{
    public enum ProgressStage
    {
        [Description("")]
        None,
        [Description("Ensuring Shadow database is up-to-date")]
        EnsuringShadowDatabaseUpdated,
        /// <summary>
        /// Has no Description attribute, unlike the stages around it.
        /// </summary>
        ComparingSandboxToProject,
        [Description("Comparing Sandbox to Shadow database")]
        ComparingSandboxToShadow,
        [Description("Comparing Project to Shadow database")]
        ComparingProjectToShadow,
        [Description("Retrieving summary of Pending Changes")]
        RetrievingPendingChangeSummary,
        [Description("Pre-synchronization checks")]
        PreSyncCheck,
        [Description("Generating migration script")]
        GenMigrationScript,
        [Description("Initializing Project model synchronization")]
        InitProjectSync,
        [Description("Verifying migration script")]
        VerifyMigrationScript,
        [Description("Finalising synchronization")]
        FinalizeSync,
        /// <summary>
        /// Shares its description with GenMigrationScript, and ProjectVerifyMigrationScript shares
        /// one with VerifyMigrationScript. The text alone cannot tell these pairs apart.
        /// </summary>
        [Description("Generating migration script")]
        ProjectGenMigrationScript,
        [Description("Verifying migration script")]
        ProjectVerifyMigrationScript,
        [Description("Executing migration script on Sandbox")]
        ProjectDeployToSandbox,
        /// <summary>
        /// Also has no Description attribute.
        /// </summary>
        UpdateProjectFiles
    }
}

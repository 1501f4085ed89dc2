/*
 * Internal widths for script comment labels and lines, and a default version number.
 */
namespace RenbeDor.Reports
{
    public static class MigrationConstants
    {
        internal const int SCRIPT_COMMENT_LABEL_WIDTH = 34;
        internal const int SCRIPT_COMMENT_TOTAL_WIDTH = 120;
        internal const int SEMVER_DEFAULT_VERSION = 1;
    }
    
}

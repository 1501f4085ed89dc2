/*
 * Title and background colour for the two reports: a blue deployment preview and a red drift
 * report.
 */
namespace RenbeDor.Reports
{
    public static class ReportConstants
    {
        public const string PREVIEW_REPORT_BACKGROUND_COLOR = "#007acc";
        public const string PREVIEW_REPORT_TITLE = "Deployment Preview";
        public const string DRIFT_REPORT_BACKGROUND_COLOR = "#d92727";
        public const string DRIFT_REPORT_TITLE = "Drift Report";        
    }
}

/*
 * Carries one warning's severity and detail text as plain strings set once at construction.
 */
namespace ZalriLio.Compare.Report.Models
{
	class WarningModel
	{
		public WarningModel(string severity, string details)
		{
			Severity = severity;
			Details = details;
		}

		public string Severity { get; private set; }
		public string Details { get; private set; }
	}
}

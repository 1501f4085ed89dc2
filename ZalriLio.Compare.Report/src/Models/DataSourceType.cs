/*
 * Lists the kinds of data source, which Json.NET writes as names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalriLio.Compare.Report.Models
{
	[JsonConverter(typeof (StringEnumConverter))]
	enum DataSourceType
	{
		Database,
		ScriptsFolder,
		Unknown,
	}
}

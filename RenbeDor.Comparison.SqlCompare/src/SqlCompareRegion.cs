/*
 * Wraps an engine Region and exposes its SQL text as Sql.
 */
using ZalriLio.SQLCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareRegion : IRegion
	{
		public SqlCompareRegion(Region region) => Region = region;

		internal Region Region { get; }

		public string Sql => Region.SQL;
	}
}

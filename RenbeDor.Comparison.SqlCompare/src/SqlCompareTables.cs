/*
 * Presents the engine's Tables as ITables, wrapping each table lazily through FromTable as it is
 * enumerated.
 */
using ZalriLio.SQLCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	internal class SqlCompareTables : ITables
	{
		public SqlCompareTables(Tables tables) => Tables = tables;

		internal Tables Tables { get; }

		public IEnumerator<ITable> GetEnumerator()
			=> Tables.Select(SqlCompareConvert.FromTable).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
			=> GetEnumerator();
	}
}

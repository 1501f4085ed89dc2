/*
 * Adapts the engine's TableMappings to ITableMappings. Options and tables are converted in both
 * directions at the boundary, and each engine mapping is wrapped through FromMapping during
 * enumeration.
 */
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	internal class SqlCompareMappings : ITableMappings
	{
		public SqlCompareMappings(TableMappings mappings) => Mappings = mappings;

		internal TableMappings Mappings { get; }

		public IDataComparisonOptions Options
		{
			get { return SqlCompareConvert.FromDataOptions(Mappings.Options); }
			// The setter converts the value with ToDataOptions and stores it on the engine
			// mappings.
			set { Mappings.Options = SqlCompareConvert.ToDataOptions(value); }
		}

		/// <summary>
		/// Both table sets are converted first, keeping source first and target second.
		/// </summary>
		public void CreateMappings(ITables source, ITables target) =>	Mappings.CreateMappings(
			SqlCompareConvert.ToTables(source), SqlCompareConvert.ToTables(target));

		public IEnumerator<ITableMapping> GetEnumerator() =>
			Mappings.Select(SqlCompareConvert.FromMapping).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

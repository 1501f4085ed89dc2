/*
 * Presents the engine's FieldMappings as IFieldMappings, converting each engine field mapping
 * through SqlCompareConvert.FromFieldMapping as it is enumerated.
 */
using ZalriLio.SQLDataCompare.Engine;
namespace RenbeDor.Comparison.SqlCompare
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	internal class SqlCompareFieldMappings : IFieldMappings
	{
		public SqlCompareFieldMappings(FieldMappings fieldMappings)
		{
			FieldMappings = fieldMappings;
		}

		private FieldMappings FieldMappings { get; }

		/// <summary>
		/// Each call starts a new lazy Select over the engine collection.
		/// </summary>
		public IEnumerator<IFieldMapping> GetEnumerator() =>
			FieldMappings.Select(SqlCompareConvert.FromFieldMapping).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

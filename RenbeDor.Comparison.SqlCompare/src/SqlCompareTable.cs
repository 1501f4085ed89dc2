/*
 * Adds field access to the object wrapper for engine tables, converting each field through
 * FromField as Fields is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareTable : SqlCompareObject, ITable
	{
		public SqlCompareTable(Table table) : base(table) => Table = table;

		private Table Table { get; }

		public IEnumerable<IField> Fields => (Table as ViewTableSuperClass).Fields.Select(SqlCompareConvert.FromField);
	}
}

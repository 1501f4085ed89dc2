/*
 * Adapts an engine TableMapping to ITableMapping, converting its objects and field mappings each
 * time they are read.
 */
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareMapping : ITableMapping
	{
		public SqlCompareMapping(TableMapping mapping) => Mapping = mapping;

		private TableMapping Mapping { get; }

		/// <summary>
		/// Reads and writes the engine mapping directly, so setting it changes the wrapped
		/// TableMapping.
		/// </summary>
		public bool Include
		{
			get { return Mapping.Include; }
			set { Mapping.Include = value; }
		}

		public IDatabaseObject Object1 => SqlCompareConvert.FromObject(Mapping.Obj1);
		public IDatabaseObject Object2 => SqlCompareConvert.FromOptionalObject(Mapping.Obj2);

		public IFieldMappings FieldMappings => SqlCompareConvert.FromFieldMappings(Mapping.FieldMappings);
	}
}

// Stand-in for the maker's data comparison engine (ZalriLio.SQLDataCompare.Engine): table mappings and options work; rows need a live SQL Server, so there are no row differences.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Shared.Utils;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDataCompare.Engine.ResultsStore.Row;

namespace ZalriLio.SQLCompare.Engine
{
	[Flags]
	public enum MappingOptions
	{
		IgnoreCase = 1,
		IncludeTimestamps = 2,
		MismatchedSchemas = 4,
		IncludeIndexedViews = 8,
		CaseSensitiveObjectDefinition = 16,
		IgnoreUnderscores = 32
	}

	public class EngineDataCompareOptions
	{
		private MappingOptions m_MappingOptions;
		private ComparisonOptions m_ComparisonOptions;
		private SqlOptions m_SqlOptions;

		public EngineDataCompareOptions() : this(0, ComparisonOptions.Default, SqlOptions.Default, null)
		{
		}

		public EngineDataCompareOptions(MappingOptions mappingOptions, ComparisonOptions comparisonOptions, SqlOptions sqlOptions, string productInfo)
		{
			m_MappingOptions = mappingOptions;
			m_ComparisonOptions = comparisonOptions;
			m_SqlOptions = sqlOptions;
			ProductInfo = productInfo;
		}

		public event EventHandler OptionChanged;

		public string ProductInfo { get; }

		public MappingOptions MappingOptions
		{
			get { return m_MappingOptions; }
			set { if (m_MappingOptions != value) { m_MappingOptions = value; OptionChanged?.Invoke(this, EventArgs.Empty); } }
		}

		public ComparisonOptions ComparisonOptions
		{
			get { return m_ComparisonOptions; }
			set { if (m_ComparisonOptions != value) { m_ComparisonOptions = value; OptionChanged?.Invoke(this, EventArgs.Empty); } }
		}

		public SqlOptions SqlOptions
		{
			get { return m_SqlOptions; }
			set { if (m_SqlOptions != value) { m_SqlOptions = value; OptionChanged?.Invoke(this, EventArgs.Empty); } }
		}

		public EngineDataCompareOptions Clone()
		{
			return new EngineDataCompareOptions(m_MappingOptions, m_ComparisonOptions, m_SqlOptions, ProductInfo);
		}
	}
}

namespace ZalriLio.SQLDataCompare.Engine.ResultsStore.Row
{
	public enum RowType
	{
		In1 = 0,
		Different = 1,
		In2 = 2,
		Same = 3,
		TotalDifferent = 254,
		All = 255
	}
}

namespace ZalriLio.SQLDataCompare.Engine
{
	public class FieldMapping
	{
		public bool Include { get; set; } = true;
		public IDatabaseObject Obj1 { get; internal set; }
		public IDatabaseObject Obj2 { get; internal set; }
	}

	public class FieldMappings : List<FieldMapping>
	{
	}

	public class TableMapping
	{
		public bool Include { get; set; } = true;
		public IDatabaseObject Obj1 { get; internal set; }
		public IDatabaseObject Obj2 { get; internal set; }
		public FieldMappings FieldMappings { get; } = new FieldMappings();
	}

	/// <summary>
	/// Tables map by name, without case when the mapping options say IgnoreCase.
	/// </summary>
	public class TableMappings : IEnumerable<TableMapping>
	{
		private readonly List<TableMapping> m_Mappings = new List<TableMapping>();

		public EngineDataCompareOptions Options { get; set; } = new EngineDataCompareOptions();

		public void CreateMappings(Tables tables1, Tables tables2)
		{
			var comparison = (Options.MappingOptions & MappingOptions.IgnoreCase) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			m_Mappings.Clear();
			foreach (var table1 in tables1)
			{
				var table2 = tables2.FirstOrDefault(t => string.Equals(t.QualifiedName, table1.QualifiedName, comparison));
				if (table2 != null)
					m_Mappings.Add(new TableMapping { Obj1 = table1, Obj2 = table2 });
			}
		}

		public IEnumerator<TableMapping> GetEnumerator() => m_Mappings.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public enum SqlSynchronization
	{
		None,
		All
	}

	public class DifferencesSummary
	{
		private readonly Dictionary<RowType, int> m_Counts = new Dictionary<RowType, int>();

		public int DifferenceCount(RowType rowType)
		{
			int count;
			return m_Counts.TryGetValue(rowType, out count) ? count : 0;
		}

		public int DifferenceCount()
		{
			return DifferenceCount(RowType.TotalDifferent);
		}
	}

	public class TableDifference
	{
		public string Name { get; internal set; }
		public SqlSynchronization SqlSynchronization { get; set; }
		public DifferencesSummary DifferencesSummary { get; } = new DifferencesSummary();
		public TableMapping TableMapping { get; internal set; }
	}

	public class TableDifferences : List<TableDifference>
	{
	}

	public class ComparisonSession
	{
		public EngineDataCompareOptions Options { get; set; } = new EngineDataCompareOptions();
		public TableDifferences TableDifferences { get; private set; } = new TableDifferences();

		public event StatusEventHandler Status;

		/// <summary>
		/// Rows are read from a live SQL Server, which the stand-in cannot reach: no table differs.
		/// </summary>
		public void CompareDatabases(Database database1, Database database2, TableMappings mappings)
		{
			TableDifferences = new TableDifferences();
			Status?.Invoke(this, new StatusEventArgs("Compared data", 100));
		}
	}

	public class SqlProvider
	{
		public EngineDataCompareOptions Options { get; set; } = new EngineDataCompareOptions();
		public ZalriLio.SQLCompare.Engine.IExecutionBlock Block { get; private set; }

		/// <summary>
		/// The stand-in finds no row differences (see ComparisonSession), so the script is empty.
		/// </summary>
		public ZalriLio.SQLCompare.Engine.IExecutionBlock GetMigrationSQL(ComparisonSession session, bool runOnTwo)
		{
			return Block = new ExecutionBlock("");
		}
	}
}

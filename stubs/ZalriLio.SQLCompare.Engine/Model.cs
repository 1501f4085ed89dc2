// Stand-in for the maker's engine object model: object kinds, schema objects, tables, regions and script blocks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ZalriLio.Shared.ComparisonInterfaces.TSql;
using ZalriLio.Shared.SQL;
using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta;

namespace ZalriLio.SQLCompare.Engine
{
	public enum ObjectType
	{
		Table,
		StoredProcedure,
		View,
		Default,
		FullTextCatalog,
		Function,
		Role,
		Rule,
		User,
		UserDefinedType,
		Trigger,
		DdlTrigger,
		Index,
		Assembly,
		Synonym,
		XmlSchemaCollection,
		MessageType,
		Contract,
		Queue,
		Service,
		Route,
		EventNotification,
		PartitionScheme,
		PartitionFunction,
		Field,
		Schema,
		ServiceBinding,
		Certificate,
		SymmetricKey,
		AsymmetricKey,
		CheckConstraint,
		FullTextStoplist,
		ExtendedProperty,
		DataCompression,
		Identifier,
		AuditSpecification,
		SequenceObject,
		SearchPropertyList
	}

	public enum DifferenceType
	{
		Equal,
		OnlyIn1,
		OnlyIn2,
		Different,

		/// <summary>
		/// Both databases hold an object under the same name, but of different kinds.
		/// </summary>
		DifferentObjectsWithSameIdentifier
	}

	public interface IDatabaseObject : ITSqlObject
	{
		bool HasOwner();
	}

	public interface IField
	{
		int DRIDefaultID { get; }
	}

	public class ScriptSource
	{
		public FileInfo FileInfo { get; internal set; }
	}

	public class ScriptableDatabaseObject
	{
		public ScriptSource ScriptSource { get; } = new ScriptSource();
	}

	/// <summary>
	/// An object with its script text. IDs are unique per process; 0 is never given out.
	/// </summary>
	public class SchemaObject : ScriptableDatabaseObject, IDatabaseObject
	{
		private static int s_LastID;

		internal SchemaObject(ObjectType objectType, string owner, string name, string script)
		{
			ObjectType = objectType;
			Owner = owner ?? "";
			Name = name;
			Script = script ?? "";
			ID = Interlocked.Increment(ref s_LastID);
		}

		internal static SchemaObject Create(ObjectType objectType, string owner, string name, string script)
		{
			switch (objectType)
			{
				case ObjectType.Table: return new Table(owner, name, script);
				case ObjectType.View: return new View(owner, name, script);
				case ObjectType.Function: return new Function(owner, name, script);
				case ObjectType.StoredProcedure: return new StoredProcedure(owner, name, script);
				default: return new SchemaObject(objectType, owner, name, script);
			}
		}

		internal int ID { get; }
		internal string Script { get; }
		public ObjectType ObjectType { get; }
		public string Owner { get; }
		public string Name { get; }
		public string QualifiedName => HasOwner() ? $"[{Owner}].[{Name}]" : $"[{Name}]";
		public string FullyQualifiedName => QualifiedName;

		public bool HasOwner()
		{
			return Owner.Length > 0;
		}

		internal bool ScriptContains(string text)
		{
			return Script.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}

	public class ViewTableSuperClass : SchemaObject
	{
		internal ViewTableSuperClass(ObjectType objectType, string owner, string name, string script) : base(objectType, owner, name, script)
		{
		}

		/// <summary>
		/// Columns are not read from scripts, so the list is empty.
		/// </summary>
		public IEnumerable<IField> Fields { get; } = new List<IField>();
	}

	public class Table : ViewTableSuperClass
	{
		internal Table(string owner, string name, string script) : base(ObjectType.Table, owner, name, script)
		{
		}

		public bool IsMemoryOptimized => ScriptContains("MEMORY_OPTIMIZED");
	}

	public class View : ViewTableSuperClass
	{
		internal View(string owner, string name, string script) : base(ObjectType.View, owner, name, script)
		{
		}

		public bool SchemaBound => ScriptContains("SCHEMABINDING");
	}

	public class Function : SchemaObject
	{
		internal Function(string owner, string name, string script) : base(ObjectType.Function, owner, name, script)
		{
		}

		public bool SchemaBound => ScriptContains("SCHEMABINDING");
		public bool NativelyCompiled => ScriptContains("NATIVE_COMPILATION");
	}

	public class StoredProcedure : SchemaObject
	{
		internal StoredProcedure(string owner, string name, string script) : base(ObjectType.StoredProcedure, owner, name, script)
		{
		}

		public bool NativelyCompiled => ScriptContains("NATIVE_COMPILATION");
	}

	public class Tables : IEnumerable<Table>
	{
		private readonly List<Table> m_Tables;

		internal Tables(IEnumerable<Table> tables)
		{
			m_Tables = tables.ToList();
		}

		public IEnumerator<Table> GetEnumerator() => m_Tables.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class DatabaseMetadata
	{
		private readonly Database m_Database;

		internal DatabaseMetadata(Database database)
		{
			m_Database = database;
		}

		public T GetMetadata<T>() where T : NamedMetadata, new()
		{
			var properties = m_Database.ConnectionProperties as SqlConnectionProperties;
			var metadata = new T();
			metadata.Name = properties == null ? "" : metadata.ReadFrom(properties);
			return metadata;
		}
	}

	public class Region
	{
		internal Region(string sql)
		{
			SQL = sql;
		}

		public string SQL { get; }
	}

	public class Regions : IEnumerable<Region>
	{
		private readonly List<Region> m_Regions;

		internal Regions(params Region[] regions)
		{
			m_Regions = regions.ToList();
		}

		public IEnumerator<Region> GetEnumerator() => m_Regions.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public override string ToString()
		{
			return string.Concat(m_Regions.Select(region => region.SQL));
		}
	}

	public interface IExecutionBlock : IDisposable
	{
		Stream GetStream();
	}

	internal sealed class ExecutionBlock : IExecutionBlock
	{
		private readonly string m_Script;

		public ExecutionBlock(string script)
		{
			m_Script = script;
		}

		public Stream GetStream() => new MemoryStream(Encoding.UTF8.GetBytes(m_Script));

		public void Dispose()
		{
		}
	}

	public class BlockSaver
	{
		private readonly string m_FileName;
		private readonly Encoding m_Encoding;
		private readonly IExecutionBlock m_Block;

		public BlockSaver(string fileName, Encoding encoding, IExecutionBlock block)
		{
			m_FileName = fileName;
			m_Encoding = encoding;
			m_Block = block;
		}

		public void SaveToFile()
		{
			using (var reader = new StreamReader(m_Block.GetStream(), Encoding.UTF8))
				File.WriteAllText(m_FileName, reader.ReadToEnd(), m_Encoding);
		}
	}

	public class SqlCompareException : Exception
	{
		public SqlCompareException(string message) : base(message)
		{
		}
	}

	public class LiveConnectionInstructions
	{
		public static LiveConnectionInstructions FromConnectionString(string connectionString)
		{
			var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
			return new LiveConnectionInstructions { ServerName = builder.DataSource, DatabaseName = builder.InitialCatalog };
		}

		public string ServerName { get; private set; }
		public string DatabaseName { get; private set; }
	}
}

namespace ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta
{
	public abstract class NamedMetadata
	{
		public string Name { get; internal set; }

		internal abstract string ReadFrom(SqlConnectionProperties properties);
	}

	public class DatabaseName : NamedMetadata
	{
		internal override string ReadFrom(SqlConnectionProperties properties) => properties.DatabaseName;
	}

	public class ServerName : NamedMetadata
	{
		internal override string ReadFrom(SqlConnectionProperties properties) => properties.ServerName;
	}
}

namespace ZalriLio.SQLCompare.Engine.Deployment
{
	public static class ScriptObjectExtensions
	{
		/// <summary>
		/// A missing object (only in the other database) gives empty regions.
		/// </summary>
		public static Regions ScriptObject(this ITSqlObject databaseObject, Options options)
		{
			var schemaObject = databaseObject as SchemaObject;
			return schemaObject == null ? new Regions() : new Regions(new Region(schemaObject.Script));
		}
	}
}

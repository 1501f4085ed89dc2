// Stand-in for the maker's engine Database: a model of script objects read from a scripts folder or a snapshot (a live server reads as empty), compared by name and text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ZalriLio.Shared.ComparisonInterfaces;
using ZalriLio.Shared.SQL;
using ZalriLio.Shared.Utils;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace ZalriLio.SQLCompare.Engine
{
	public class Database : IDisposable
	{
		private readonly List<SchemaObject> m_Objects = new List<SchemaObject>();

		public Database()
		{
			Metadata = new DatabaseMetadata(this);
			DependenciesGraph = new DependenciesGraph(this);
		}

		public event StatusEventHandler Status;

		public ConnectionProperties ConnectionProperties { get; private set; } = new SqlConnectionProperties("", "");
		public bool CaseSensitive { get; private set; }
		public object SqlServerVersionInfo { get; private set; }
		public DatabaseMetadata Metadata { get; }
		public DependenciesGraph DependenciesGraph { get; }

		/// <summary>
		/// Pairs of object IDs, the first depending on the second. Scripts are not parsed for
		/// references, so there are none.
		/// </summary>
		public List<KeyValuePair<int, int>> DependenciesBuilder { get; } = new List<KeyValuePair<int, int>>();

		public Tables Tables => new Tables(m_Objects.OfType<Table>());
		public IEnumerable<View> Views => m_Objects.OfType<View>();
		public IEnumerable<Function> Functions => m_Objects.OfType<Function>();
		public IEnumerable<StoredProcedure> StoredProcedures => m_Objects.OfType<StoredProcedure>();

		internal string FolderPath { get; private set; }

		public IEnumerable<IDatabaseObject> GetAllObjects()
		{
			return m_Objects;
		}

		/// <summary>
		/// Reading a schema needs a live SQL Server, which the stand-in has none of: the model stays
		/// empty and only the connection names are kept.
		/// </summary>
		public void Register(LiveConnectionInstructions instructions, Options options)
		{
			m_Objects.Clear();
			ConnectionProperties = new SqlConnectionProperties(instructions.ServerName, instructions.DatabaseName);
			OnStatus("Registered " + instructions.DatabaseName, 100);
		}

		public void RegisterForDataCompare(LiveConnectionInstructions instructions, Options options)
		{
			Register(instructions, options);
		}

		/// <summary>
		/// Reads every .sql file in the folders the information names for each object kind; a file
		/// "owner.name.sql" holds one object. Two files for one object are a duplicate definition.
		/// </summary>
		public void Register(string folder, ScriptDatabaseInformation information, Options options)
		{
			m_Objects.Clear();
			FolderPath = folder;
			ConnectionProperties = new SqlConnectionProperties("Scripts", Path.GetFileName(folder));
			foreach (var prefix in information.Prefixes.Where(p => p.Value.Length > 0))
			{
				ObjectType objectType;
				var directory = Path.Combine(folder, ScriptDatabaseInformation.ToLocalPath(prefix.Value));
				if (!Enum.TryParse(prefix.Key, out objectType) || !Directory.Exists(directory))
					continue;
				foreach (var file in Directory.GetFiles(directory, "*.sql"))
				{
					var parts = Path.GetFileNameWithoutExtension(file).Split(new[] { '.' }, 2);
					var schemaObject = SchemaObject.Create(objectType, parts.Length == 2 ? parts[0] : "", parts.Last(), File.ReadAllText(file));
					schemaObject.ScriptSource.FileInfo = new FileInfo(file);
					if (m_Objects.Any(o => o.ObjectType == objectType && Key(o) == Key(schemaObject)))
						throw new SqlCompareException($"The object {schemaObject.QualifiedName} has a duplicate definition in {file}.");
					m_Objects.Add(schemaObject);
				}
			}
			OnStatus("Registered " + folder, 100);
		}

		public void SaveToDisk(string fileName)
		{
			var properties = (SqlConnectionProperties)ConnectionProperties;
			new XElement("Snapshot",
				new XAttribute("ServerName", properties.ServerName ?? ""),
				new XAttribute("DatabaseName", properties.DatabaseName ?? ""),
				new XAttribute("CaseSensitive", CaseSensitive),
				m_Objects.Select(o => new XElement("Object", new XAttribute("Type", o.ObjectType), new XAttribute("Owner", o.Owner), new XAttribute("Name", o.Name), o.Script)))
				.Save(fileName);
		}

		public void LoadFromDisk(string fileName)
		{
			using (var stream = File.OpenRead(fileName))
				LoadFromStream(stream);
		}

		public void LoadFromStream(Stream stream)
		{
			var root = XElement.Load(stream);
			m_Objects.Clear();
			ConnectionProperties = new SqlConnectionProperties((string)root.Attribute("ServerName"), (string)root.Attribute("DatabaseName"));
			CaseSensitive = (bool)root.Attribute("CaseSensitive");
			m_Objects.AddRange(root.Elements("Object").Select(o => SchemaObject.Create(
				(ObjectType)Enum.Parse(typeof(ObjectType), (string)o.Attribute("Type")), (string)o.Attribute("Owner"), (string)o.Attribute("Name"), o.Value)));
		}

		/// <summary>
		/// Objects pair up by name (owned objects share one namespace, the others one per kind).
		/// Scripts compare without case unless CaseSensitiveObjectDefinition is set, and with runs
		/// of white space as one space when IgnoreWhiteSpace is set.
		/// </summary>
		public Differences CompareWith(Database other, Options options)
		{
			var nameComparer = CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
			var unmatched = other.m_Objects.GroupBy(Key, nameComparer).ToDictionary(g => g.Key, g => g.First(), nameComparer);
			var differences = new List<Difference>();
			foreach (var object1 in m_Objects)
			{
				SchemaObject object2;
				if (!unmatched.TryGetValue(Key(object1), out object2))
					differences.Add(new Difference(object1, null, DifferenceType.OnlyIn1));
				else
				{
					unmatched.Remove(Key(object1));
					differences.Add(new Difference(object1, object2, object1.ObjectType != object2.ObjectType ? DifferenceType.DifferentObjectsWithSameIdentifier
						: SameScript(object1.Script, object2.Script, options) ? DifferenceType.Equal : DifferenceType.Different));
				}
			}
			differences.AddRange(unmatched.Values.Select(object2 => new Difference(null, object2, DifferenceType.OnlyIn2)));
			return new Differences(this, other, differences);
		}

		public Database CreateEmptyTarget(bool caseSensitive)
		{
			m_Objects.Clear();
			CaseSensitive = caseSensitive;
			return this;
		}

		public void SetSqlServerVersionInfo(object sqlServerVersionInfo, bool useCompatibilityLevel)
		{
			SqlServerVersionInfo = sqlServerVersionInfo;
		}

		public void Dispose()
		{
			m_Objects.Clear();
		}

		private static string Key(SchemaObject schemaObject)
		{
			return (schemaObject.HasOwner() ? "" : schemaObject.ObjectType + ":") + schemaObject.QualifiedName;
		}

		private static bool SameScript(string script1, string script2, Options options)
		{
			if (options.AreAnyEnabled(Options.IgnoreWhiteSpace))
			{
				script1 = Regex.Replace(script1, @"\s+", " ").Trim();
				script2 = Regex.Replace(script2, @"\s+", " ").Trim();
			}
			return string.Equals(script1, script2, options.AreAnyEnabled(Options.CaseSensitiveObjectDefinition) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		private void OnStatus(string message, int percentage)
		{
			Status?.Invoke(this, new StatusEventArgs(message, percentage));
		}
	}

	public class DependenciesGraph
	{
		private readonly Database m_Database;

		internal DependenciesGraph(Database database)
		{
			m_Database = database;
		}

		/// <summary>
		/// Orders the IDs so each comes after the IDs it depends on.
		/// </summary>
		public IEnumerable<int> SortByDependency(IEnumerable<int> objectIds)
		{
			var ids = new HashSet<int>(objectIds);
			var sorted = new List<int>();
			var visited = new HashSet<int>();
			Action<int> visit = null;
			visit = id =>
			{
				if (!visited.Add(id))
					return;
				foreach (var dependency in m_Database.DependenciesBuilder.Where(pair => pair.Key == id && ids.Contains(pair.Value)))
					visit(dependency.Value);
				sorted.Add(id);
			};
			foreach (var id in ids)
				visit(id);
			return sorted;
		}
	}

	public interface ICompareDifference
	{
		ObjectType DatabaseObjectType { get; }
		string Name { get; }
	}

	public class Difference : IDatabaseObjectDifference<IDatabaseObject>, ICompareDifference
	{
		internal Difference(SchemaObject objectIn1, SchemaObject objectIn2, DifferenceType type)
		{
			ObjectIn1 = objectIn1;
			ObjectIn2 = objectIn2;
			Type = type;
			Selected = type != DifferenceType.Equal;
		}

		public string Name => (ObjectIn1 ?? ObjectIn2).QualifiedName;
		public bool Selected { get; set; }
		public DifferenceType Type { get; }
		public ObjectType DatabaseObjectType => (ObjectIn1 ?? ObjectIn2).ObjectType;
		public IDatabaseObject ObjectIn1 { get; }
		public IDatabaseObject ObjectIn2 { get; }
	}

	/// <summary>
	/// Hidden differences drop out of enumeration, and so out of script building.
	/// </summary>
	public class Differences : IEnumerable<Difference>
	{
		private readonly List<Difference> m_Differences;
		private readonly HashSet<Difference> m_Hidden = new HashSet<Difference>();

		internal Differences(Database database1, Database database2, IEnumerable<Difference> differences)
		{
			Database1 = database1;
			Database2 = database2;
			m_Differences = differences.ToList();
		}

		public Database Database1 { get; }
		public Database Database2 { get; }

		public void Hide(Difference difference)
		{
			m_Hidden.Add(difference);
		}

		public IEnumerator<Difference> GetEnumerator() => m_Differences.Where(d => !m_Hidden.Contains(d)).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

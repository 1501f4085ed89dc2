// Stand-in for the maker's engine filters: which object kinds a comparison keeps, saved in the XML serialization format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Shared.Utils.IO.Serialization;

namespace ZalriLio.SQLCompare.Engine.Filter
{
	public class DifferenceFilter : IZalriLioSerializable
	{
		private HashSet<ObjectType> m_Included;

		private DifferenceFilter() : this(true)
		{
		}

		public DifferenceFilter(bool includeAll)
		{
			m_Included = new HashSet<ObjectType>(includeAll ? Enum.GetValues(typeof(ObjectType)).Cast<ObjectType>() : new ObjectType[0]);
		}

		public event EventHandler FilterChanged;

		public int Version => 1;

		public void SetObjectTypeInclude(ObjectType objectType)
		{
			if (m_Included.Add(objectType))
				FilterChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The differences to keep.
		/// </summary>
		public IEnumerable<Difference> FilterDifferences(Differences differences)
		{
			return differences.Where(d => m_Included.Contains(d.DatabaseObjectType)).ToList();
		}

		public DifferenceFilter Clone()
		{
			return new DifferenceFilter(false) { m_Included = new HashSet<ObjectType>(m_Included) };
		}

		public override bool Equals(object obj)
		{
			var other = obj as DifferenceFilter;
			return other != null && m_Included.SetEquals(other.m_Included);
		}

		public override int GetHashCode()
		{
			return m_Included.Count;
		}

		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("Included", new ArrayList(m_Included.Select(t => t.ToString()).ToList()));
		}

		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			var included = formatter.ReadList("Included");
			if (included == null)
				return false;
			m_Included = new HashSet<ObjectType>(included.Cast<string>().Select(t => (ObjectType)Enum.Parse(typeof(ObjectType), t)));
			return true;
		}
	}

	public class NamedFilter : IZalriLioSerializable
	{
		public string FileName { get; set; }
		public DifferenceFilter Filter { get; private set; } = new DifferenceFilter(true);
		public int Version => 1;

		public static NamedFilter LoadFromDisk(string fileName)
		{
			var formatter = new XMLSerializeFormatter();
			formatter.AddType("NamedFilter", typeof(NamedFilter));
			formatter.AddType("DifferenceFilter", typeof(DifferenceFilter));
			var filter = (NamedFilter)formatter.DeserializeRootObject(fileName, "Filter", "NamedFilter");
			filter.FileName = fileName;
			return filter;
		}

		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("Filter", typeof(DifferenceFilter), Filter, Filter.Version);
		}

		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			Filter = formatter.ReadObject("Filter") as DifferenceFilter;
			return Filter != null;
		}
	}
}

// Stand-in for the maker's ZalriLio.Shared.Utils.IO.Serialization: an XML formatter for IZalriLioSerializable objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ZalriLio.Shared.Utils.IO.Serialization
{
	public interface IZalriLioSerializable
	{
		int Version { get; }
		void Serialize(ISerializeFormatter formatter);
		bool Deserialize(int versionId, ISerializeFormatter formatter);
	}

	public interface ISerializeFormatter
	{
		void AddType(string name, Type type);
		object DeserializeRootObject(string fileName, string rootName, string typeName);

		/// <summary>
		/// Writes a string, number, bool, DateTime, enum or ArrayList value.
		/// </summary>
		void Write(string name, object value);
		void Write(string name, Type type, object value, int version);
		void WriteEncrypted(string name, string value);

		object ReadObject(string name);
		string ReadString(string name);
		string ReadString(string name, bool optional);
		int ReadInt(string name);
		long ReadInt64(string name);
		bool ReadBool(string name);
		bool ReadBool(string name, bool optional);
		DateTime ReadDateTime(string name);
		ArrayList ReadList(string name);
		T ReadEnum<T>(string name);
	}

	public class ResolutionEventHandlerArgs : EventArgs
	{
		public Type Type { get; set; }
		public string Name { get; set; }
		public bool HasBeenHandled { get; set; }
	}

	public delegate void ResolutionEventHandler(object sender, ResolutionEventHandlerArgs eventArgs);

	public class SerializationException : Exception
	{
		public SerializationException() : base("The file could not be read.")
		{
		}

		public SerializationException(string message) : base(message)
		{
		}
	}

	public class SerializationInvalidVersionException : SerializationException
	{
		public SerializationInvalidVersionException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Each value is an element named after its key; objects carry their registered type name and
	/// version as attributes and hold their own values as child elements.
	/// </summary>
	public class XMLSerializeFormatter : ISerializeFormatter
	{
		private readonly Dictionary<string, Type> m_Types = new Dictionary<string, Type>();
		private readonly Dictionary<Type, string> m_Names = new Dictionary<Type, string>();
		private readonly Stack<XmlElement> m_Current = new Stack<XmlElement>();

		public event ResolutionEventHandler Resolver;

		public void AddType(string name, Type type)
		{
			m_Types[name] = type;
			m_Names[type] = name;
		}

		public void SerializeRootObject(Stream stream, string rootName, object value, int version)
		{
			var document = new XmlDocument();
			var root = document.CreateElement(rootName);
			document.AppendChild(root);
			WriteObject(root, value.GetType(), value, version);
			using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false }))
				document.Save(writer);
		}

		public object DeserializeRootObject(string fileName, string rootName, string typeName)
		{
			var document = new XmlDocument();
			document.Load(fileName);
			var root = document.DocumentElement;
			if (root == null || root.Name != rootName || root.GetAttribute("type") != typeName)
				throw new SerializationException("The file does not hold a " + typeName + ".");
			var value = ReadObject(root);
			if (value == null)
				throw new SerializationException("The " + typeName + " in the file could not be read.");
			return value;
		}

		public void Write(string name, object value)
		{
			WriteValue(Add(name), value);
		}

		public void Write(string name, Type type, object value, int version)
		{
			WriteObject(Add(name), type, value, version);
		}

		public void WriteEncrypted(string name, string value)
		{
			var element = Add(name);
			element.SetAttribute("encrypted", "true");
			WriteValue(element, value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(value)));
		}

		public object ReadObject(string name)
		{
			var element = Find(name, true);
			return element == null ? null : ReadObject(element);
		}

		public string ReadString(string name)
		{
			return ReadString(name, false);
		}

		public string ReadString(string name, bool optional)
		{
			var element = Find(name, optional);
			if (element == null || element.HasAttribute("null"))
				return null;
			return element.GetAttribute("encrypted") == "true" ? Encoding.UTF8.GetString(Convert.FromBase64String(element.InnerText)) : element.InnerText;
		}

		public int ReadInt(string name)
		{
			return int.Parse(ReadString(name), CultureInfo.InvariantCulture);
		}

		public long ReadInt64(string name)
		{
			return long.Parse(ReadString(name), CultureInfo.InvariantCulture);
		}

		public bool ReadBool(string name)
		{
			return ReadBool(name, false);
		}

		public bool ReadBool(string name, bool optional)
		{
			var text = ReadString(name, optional);
			return text != null && bool.Parse(text);
		}

		public DateTime ReadDateTime(string name)
		{
			return DateTime.Parse(ReadString(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		public ArrayList ReadList(string name)
		{
			var element = Find(name, true);
			if (element == null || element.HasAttribute("null"))
				return null;
			var list = new ArrayList();
			foreach (XmlElement item in element.SelectNodes("item"))
				list.Add(ReadItem(item));
			return list;
		}

		public T ReadEnum<T>(string name)
		{
			return (T)Enum.Parse(typeof(T), ReadString(name));
		}

		private XmlElement Add(string name)
		{
			var parent = m_Current.Peek();
			var element = parent.OwnerDocument.CreateElement(name);
			parent.AppendChild(element);
			return element;
		}

		private XmlElement Find(string name, bool optional)
		{
			var element = m_Current.Peek()[name];
			if (element == null && !optional)
				throw new SerializationException("The value " + name + " is missing.");
			return element;
		}

		private string TypeName(Type type)
		{
			var args = new ResolutionEventHandlerArgs { Type = type };
			Resolver?.Invoke(this, args);
			if (args.HasBeenHandled)
				return args.Name;
			string name;
			return m_Names.TryGetValue(type, out name) ? name : type.AssemblyQualifiedName;
		}

		private void WriteObject(XmlElement element, Type type, object value, int version)
		{
			element.SetAttribute("type", TypeName(type));
			element.SetAttribute("version", version.ToString(CultureInfo.InvariantCulture));
			if (value == null)
			{
				element.SetAttribute("null", "true");
				return;
			}
			m_Current.Push(element);
			try
			{
				((IZalriLioSerializable)value).Serialize(this);
			}
			finally
			{
				m_Current.Pop();
			}
		}

		private object ReadObject(XmlElement element)
		{
			if (element.HasAttribute("null"))
				return null;
			var typeName = element.GetAttribute("type");
			Type type;
			if (!m_Types.TryGetValue(typeName, out type))
				type = Type.GetType(typeName);
			if (type == null)
				throw new SerializationException("The type " + typeName + " is not known.");
			var value = (IZalriLioSerializable)Activator.CreateInstance(type, true);
			m_Current.Push(element);
			try
			{
				return value.Deserialize(int.Parse(element.GetAttribute("version"), CultureInfo.InvariantCulture), this) ? value : null;
			}
			finally
			{
				m_Current.Pop();
			}
		}

		private void WriteValue(XmlElement element, object value)
		{
			if (value == null)
				element.SetAttribute("null", "true");
			else if (value is ArrayList)
				foreach (var item in (ArrayList)value)
				{
					var itemElement = element.OwnerDocument.CreateElement("item");
					element.AppendChild(itemElement);
					if (item is IZalriLioSerializable)
						WriteObject(itemElement, item.GetType(), item, ((IZalriLioSerializable)item).Version);
					else
					{
						itemElement.SetAttribute("value", item == null ? "null" : item.GetType().FullName);
						WriteValue(itemElement, item);
					}
				}
			else if (value is DateTime)
				element.InnerText = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			else
				element.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private object ReadItem(XmlElement item)
		{
			if (item.HasAttribute("type"))
				return ReadObject(item);
			if (item.HasAttribute("null"))
				return null;
			var type = Type.GetType(item.GetAttribute("value"));
			if (type == typeof(DateTime))
				return DateTime.Parse(item.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return type.IsEnum ? Enum.Parse(type, item.InnerText) : Convert.ChangeType(item.InnerText, type, CultureInfo.InvariantCulture);
		}
	}
}

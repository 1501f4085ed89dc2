// Stand-in for the maker's engine types that ZalriLio.SQLCompare.Engine's Project and its sources use: data sources, selections, table events, backup settings and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZalriLio.Shared.SQL;
using ZalriLio.Shared.SQL.BackupReaderInterfaces;
using ZalriLio.Shared.Utils.IO.Serialization;

namespace ZalriLio.SQLCompare.Engine
{
	public class LiveDatabaseSource : DataSource
	{
		private string m_ServerName = "";
		private string m_DatabaseName = "";

		public override string ServerName
		{
			get { return m_ServerName; }
			set { m_ServerName = value ?? ""; }
		}

		public override string DatabaseName
		{
			get { return m_DatabaseName; }
			set { m_DatabaseName = value ?? ""; }
		}

		public override bool IsWriteable => true;
		public override bool IsValid => m_ServerName.Length > 0 && m_DatabaseName.Length > 0;
		public override int Version => 1;

		public override bool IsDifferentSource(IDataSource newDataSource)
		{
			var other = newDataSource as LiveDatabaseSource;
			return other == null || IsDifferentSourceChangeEffect(other);
		}

		public bool IsDifferentSourceChangeEffect(LiveDatabaseSource other)
		{
			return !string.Equals(m_ServerName, other.m_ServerName, StringComparison.OrdinalIgnoreCase)
				|| !string.Equals(m_DatabaseName, other.m_DatabaseName, StringComparison.OrdinalIgnoreCase);
		}

		public override IDataSource Clone()
		{
			return new LiveDatabaseSource { m_ServerName = m_ServerName, m_DatabaseName = m_DatabaseName };
		}

		public override void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("ServerName", m_ServerName);
			formatter.Write("DatabaseName", m_DatabaseName);
		}

		public override bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			ServerName = formatter.ReadString("ServerName");
			DatabaseName = formatter.ReadString("DatabaseName");
			return true;
		}
	}

	public abstract class SnapshotSource : DataSource
	{
	}

	public abstract class SourceControlDataSource : DataSource
	{
	}

	[Obsolete("This should only be used when deserializing old SC projects")]
	public class UserActionItem : IZalriLioSerializable
	{
		public UserAction Action { get; set; }
		public object Data { get; set; }
		public int Version => 1;

		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("Action", Action);
			formatter.Write("Data", Data?.ToString());
		}

		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			Action = formatter.ReadEnum<UserAction>("Action");
			Data = formatter.ReadString("Data");
			return true;
		}
	}

	/// <summary>
	/// The names of the objects selected for synchronization.
	/// </summary>
	public class SelectedSyncObjects : IZalriLioSerializable
	{
		private List<string> m_Names = new List<string>();

		public Project Project { get; set; }
		public int Version => 1;

		public SelectedSyncObjects Clone()
		{
			return new SelectedSyncObjects { m_Names = new List<string>(m_Names), Project = Project };
		}

		public bool LightweightEquals(SelectedSyncObjects other)
		{
			return other != null && m_Names.SequenceEqual(other.m_Names);
		}

		public static SelectedSyncObjects SelectedObjectsFromUserActions(ArrayList userActions, Project project)
		{
			var selected = new SelectedSyncObjects { Project = project };
			foreach (var item in userActions.OfType<UserActionItem>())
			{
				var name = Convert.ToString(item.Data);
				if (item.Action == UserAction.SelectItem && !selected.m_Names.Contains(name))
					selected.m_Names.Add(name);
				else if (item.Action == UserAction.DeselectItem)
					selected.m_Names.Remove(name);
				else if (item.Action == UserAction.DeselectAll)
					selected.m_Names.Clear();
			}
			return selected;
		}

		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("Names", new ArrayList(m_Names));
		}

		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			m_Names = (formatter.ReadList("Names") ?? new ArrayList()).Cast<string>().ToList();
			return true;
		}
	}

	public class SelectTableEvent : IZalriLioSerializable
	{
		private SelectTableEvent()
		{
		}

		public SelectTableEvent(SelectTableEventAction action, object data)
		{
			Action = action;
			Data = data;
		}

		public SelectTableEventAction Action { get; private set; }
		public object Data { get; private set; }
		public int Version => 1;

		public override bool Equals(object obj)
		{
			var other = obj as SelectTableEvent;
			return other != null && Action == other.Action && Equals(Data?.ToString(), other.Data?.ToString());
		}

		public override int GetHashCode()
		{
			return Action.GetHashCode();
		}

		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("Action", Action);
			formatter.Write("Data", Data?.ToString());
		}

		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			Action = formatter.ReadEnum<SelectTableEventAction>("Action");
			Data = formatter.ReadString("Data");
			return true;
		}
	}

	public static class DataCompareUserActions
	{
		/// <summary>
		/// Appends the event; true as the list has changed.
		/// </summary>
		public static bool AddAction(List<SelectTableEvent> actions, EngineDataCompareOptions options, SelectTableEvent e)
		{
			actions.Add(e);
			return true;
		}
	}

	public interface IServerBackupCapabilities
	{
		SqlBackupLicenseType SqlBackupLicenseType { get; }
		int SqlBackupVersion { get; }
		bool IsSqlBackupInstalled { get; }
		string DefaultBackupFolder(BackupProvider provider);
	}

	public interface IServerFactory
	{
		IServerBackupCapabilities CreateServerBackupCapabilities(IDataSource dataSource);
	}

	public class BackupOptions
	{
		public int CompressionLevel { get; set; }
		public string DatabaseName { get; set; }
		public SqlBackupLicenseType CachedSqbLicenseType { get; set; }
		public string CachedDefaultNativeFolder { get; set; }
		public string CachedDefaultSqbFolder { get; set; }
		public SqbEncryptionLevel EncryptionLevel { get; set; }
		public string Filename { get; set; }
		public string Folder { get; set; }
		public BackupProvider ProviderOfBackup { get; set; }
		public bool NameFileAutomatically { get; set; }
		public bool OverwriteIfExists { get; set; }
		public string Password { get; set; }
		public int CachedSqbVersion { get; set; }
		public int ThreadCount { get; set; }
		public bool BackupEnabled { get; set; }
		public TypeOfBackup TypeOfBackup { get; set; }
	}

	public class UberProjectOldSqlCompare : Project
	{
		public UberProjectOldSqlCompare()
		{
			m_DeserializationMode = UberProjectDeserializationMode.SQLCompare;
		}
	}

	public class UberProjectOldDataCompare : Project
	{
		public UberProjectOldDataCompare()
		{
			m_DeserializationMode = UberProjectDeserializationMode.SQLDataCompare;
		}
	}
}

namespace ZalriLio.SQLCompare.Engine.Registration.ServerFactory
{
	public class ServerFactory : IServerFactory
	{
		/// <summary>
		/// Backup capabilities are read from a live SQL Server, which the stand-in cannot reach.
		/// </summary>
		public IServerBackupCapabilities CreateServerBackupCapabilities(IDataSource dataSource)
		{
			return null;
		}
	}
}

namespace ZalriLio.SQLCompare.Engine.ReadFromBackup
{
	public static class BackupSetDatabase
	{
		public static bool IsCaseSensitive(ConnectionProperties connectionProperties)
		{
			throw new NotSupportedException("Reading backup files needs the comparison engine, which is not available.");
		}

		public static bool IsPasswordRequired(ConnectionProperties connectionProperties)
		{
			throw new NotSupportedException("Reading backup files needs the comparison engine, which is not available.");
		}
	}
}

namespace ZalriLio.SQLCompare.Engine.UIProject.UIProject
{
	public static class Logging
	{
		public static class Project
		{
			public static void LogWarning(string message)
			{
				Trace.TraceWarning(message);
			}

			public static void LogWarning(Exception exception, string message)
			{
				Trace.TraceWarning(message + Environment.NewLine + exception);
			}
		}
	}

	public class ProjectBackupSet : IBackupSet, IZalriLioSerializable
	{
		public string ServerName { get; set; }
		public string DatabaseName { get; set; }
		public int Version => 1;

		public override bool Equals(object obj)
		{
			var other = obj as ProjectBackupSet;
			return other != null && ServerName == other.ServerName && DatabaseName == other.DatabaseName;
		}

		public override int GetHashCode()
		{
			return (ServerName ?? "").GetHashCode() ^ (DatabaseName ?? "").GetHashCode();
		}

		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("ServerName", ServerName);
			formatter.Write("DatabaseName", DatabaseName);
		}

		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			ServerName = formatter.ReadString("ServerName");
			DatabaseName = formatter.ReadString("DatabaseName");
			return true;
		}
	}
}

namespace ZalriLio.SQLCompare.Engine.Settings
{
	// The engine's settings namespace: ZalriLio.SQLCompare.Engine's Project imports it without naming a type from it.
	internal static class SettingsNamespace
	{
	}
}

namespace ZalriLio.SQLCompare.Engine.ReadFromFolder.Cache
{
	// The engine's script-folder cache namespace: RenbeDor.Comparison.SqlCompare's SqlCompareDatabase imports it without naming a type from it.
	internal static class CacheNamespace
	{
	}
}

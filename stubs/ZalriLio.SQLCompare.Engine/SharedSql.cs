// Stand-in for the maker's ZalriLio.Shared.SQL: data sources, connection properties and the backup enums ZalriLio.SQLCompare.Engine uses.
using System.Collections.Generic;
using ZalriLio.Shared.SQL.BackupReaderInterfaces;
using ZalriLio.Shared.Utils.IO.Serialization;

namespace ZalriLio.Shared.SQL
{
	public interface IDataSource
	{
		bool IsDifferentSource(IDataSource newDataSource);
		IDataSource Clone();
		string ServerName { get; set; }
		string DatabaseName { get; set; }
		bool IsWriteable { get; }
		bool IsValid { get; }
	}

	public abstract class DataSource : IDataSource, IZalriLioSerializable
	{
		public abstract bool IsDifferentSource(IDataSource newDataSource);
		public abstract IDataSource Clone();
		public abstract string ServerName { get; set; }
		public abstract string DatabaseName { get; set; }
		public abstract bool IsWriteable { get; }
		public abstract bool IsValid { get; }
		public abstract int Version { get; }
		public abstract void Serialize(ISerializeFormatter formatter);
		public abstract bool Deserialize(int versionId, ISerializeFormatter formatter);
	}

	public class ConnectionProperties
	{
		public static ConnectionProperties ForBackup(IEnumerable<string> files, IEnumerable<string> passwords, IBackupSet backupSet, bool ignoreWrongPasswords)
		{
			return new BackupConnectionProperties
			{
				Files = new List<string>(files ?? new string[0]),
				Passwords = new List<string>(passwords ?? new string[0]),
				BackupSet = backupSet,
				IgnoreWrongPasswords = ignoreWrongPasswords
			};
		}
	}

	internal sealed class BackupConnectionProperties : ConnectionProperties
	{
		public List<string> Files { get; set; }
		public List<string> Passwords { get; set; }
		public IBackupSet BackupSet { get; set; }
		public bool IgnoreWrongPasswords { get; set; }
	}

	public class SqlConnectionProperties : ConnectionProperties
	{
		public SqlConnectionProperties(string serverName, string databaseName)
		{
			ServerName = serverName;
			DatabaseName = databaseName;
		}

		public string ServerName { get; }
		public string DatabaseName { get; }
	}

	public enum BackupProvider
	{
		Native,
		SqlBackup
	}

	public enum SqbEncryptionLevel
	{
		None
	}

	public enum TypeOfBackup
	{
		Full
	}

	public enum SqlBackupLicenseType
	{
		SqlBackup
	}
}

namespace ZalriLio.Shared.SQL.BackupReaderInterfaces
{
	public interface IBackupSet
	{
		string ServerName { get; }
		string DatabaseName { get; }
	}
}

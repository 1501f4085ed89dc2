using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Shared.SQL;
using ZalriLio.Shared.SQL.BackupReaderInterfaces;
using ZalriLio.Shared.Utils.IO.Serialization;
using ZalriLio.Shared.Utils.SmartAssembly;
using ZalriLio.SQLCompare.Engine.UIProject.UIProject;

namespace ZalriLio.SQLCompare.Engine.ReadFromBackup
{
	/// <summary>
	/// A data source that represents a database backup file, such as a <c>.bak</c> or full and differential <c>.sqb</c> files.
    /// This class is <b>not</b> thread safe.
	/// </summary>
	[Serializable]
	public sealed class BackupDatabaseSource : DataSource
	{
		/// <summary>
		/// Order matters. IsDifferentSource compares the files by position.
		/// </summary>
		private List<string> m_Files;

		/// <summary>
		/// Passwords are never serialized and are left out of IsDifferentSource.
		/// </summary>
		[DoNotCapture]
		private List<string> m_Passwords;

		private IBackupSet m_BackupSet;
		private bool m_IgnoreWrongPasswords = true;
		private string m_LastDatabaseName = "";
		private string m_LastServerName = "";

		/// <summary>
		/// Default constructor, should only be used from deserialization routines. But those appear to all use the
		/// other constructor or internal copy constructor, so not quite sure why it is needed.
		/// Backup options: use password after wrong attempt is set to true by default.
		/// </summary>
		public BackupDatabaseSource()
		{
			m_Files = new List<string>();
			m_Passwords = new List<string>();
			m_BackupSet = null;
			m_IgnoreWrongPasswords = true;
		}

		/// <summary>
		/// Internal data source copying constructor. Duplicates the internal data structures so changes
		/// to the passwords, selected backup set or list of files won't propogate.
		/// </summary>
		/// <param name="source">Backup data source to copy from.</param>
		internal BackupDatabaseSource(BackupDatabaseSource source)
		{
			// The lists are copied, but the backup set is shared by reference. LastServerName and
			// LastDatabaseName are not copied and start empty.
			m_Files = new List<string>(source.m_Files);
			m_Passwords = new List<string>(source.m_Passwords);
			m_BackupSet = source.BackupSet;
			m_IgnoreWrongPasswords = source.m_IgnoreWrongPasswords;
		}

		/// <summary>
		/// Full constructor - required to allow evaluation of backup chains.
		/// Backup options: use password after wrong attempt is set to true by default.
		/// </summary>
		/// <param name="files">List of files comprising backup (will be copied).</param>
		/// <param name="passwords">List of passwords for protected backups (will be copied).</param>
		/// <param name="backupSet">Selected BackupSet within single backup file to use. If inherited from DataSource class,
		/// this must be ZalriLio.Shared.SQL.DataSourceBackup.BackupFileSet type.</param>
		[DoNotCaptureVariables]
		public BackupDatabaseSource(IEnumerable<string> files, IEnumerable<string> passwords, IBackupSet backupSet)
		{
			m_Files = new List<string>(files);
			m_Passwords = new List<string>(passwords);
			m_BackupSet = backupSet;
			m_IgnoreWrongPasswords = true;
		}

		/// <summary>
		/// List of files comprising archived SQL server database (in full or differential format) from
		/// certain version of SQL server development.
		/// </summary>
		public List<string> Files {
			get { return m_Files; }
			// Stores the caller's list directly, so later edits to that list change this source.
			set { m_Files = value; }
		}

		/// <summary>
		/// List of passwords for protected backup files, if any.
		/// </summary>
		public List<string> Passwords {
			[DoNotCaptureVariables]
			get { return m_Passwords; }
			[DoNotCaptureVariables]
			set { m_Passwords = value; }
		}

		/// <summary>
		/// When set to <c>false</c>, we will immediately use the specified password to unlock the backup file even if the password is incorrect.
		///<para/> When set to <c>true</c>, we will always attempt to open the backup file without a password first, and if the file is locked we will first check whether there is a working password in the <see cref = "Passwords" /> list so that we don't prompt the user unnecessarily. We will only try the specified password if there are no working ones.
		///<para/> The backup file can only be unlocked with one of a pre-selected list of passwords so setting this to true is likely to avoid having to get the user to type the correct password.
		/// </summary>
		public bool IgnoreWrongPasswords {
			get { return m_IgnoreWrongPasswords; }
			set { m_IgnoreWrongPasswords = value; }
		}

		public override bool IsDifferentSource(IDataSource newDataSource)
		{
			BackupDatabaseSource compareTo = newDataSource as BackupDatabaseSource;
			if (compareTo == null) {
				return true;
			}

			// Passwords and IgnoreWrongPasswords do not count. Two sources that differ only in
			// them are treated as the same source.
			if (compareTo.m_Files.Count != m_Files.Count) {
				return true;
			}

			// Compares positionally, so the same files in another order count as different.
			if (m_Files.Where((t, i) => (t != compareTo.m_Files[i])).Any()) {
				return true;
			}

			if (compareTo.m_BackupSet == null) {
				if (m_BackupSet != null) {
					return true;
				}
			}
			else if (!(compareTo.m_BackupSet.Equals(m_BackupSet))) {
				return true;
			}

			return false;
		}

	   public bool IsCaseSensitive
	   {
           get { return BackupSetDatabase.IsCaseSensitive(ToConnectionProperties()); }
	   }

		/// <summary>
		/// Creates a copy of this data source. The internal data structures do not share memory so changes
		/// made to this copy's data structures won't be reflected in the other, for instance the list of passwords,
		/// and list of files.
		/// </summary>
		/// <returns>Copy of this data source. List of passwords are duplicated but initial values will not change
		/// if the copies are made.</returns>
		public override IDataSource Clone()
		{
			return new BackupDatabaseSource(this);
		}

		public override bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			// Registers the type used when reading BackupSet. Serialize writes the set's actual
			// runtime type.
			formatter.AddType("BackupSet", typeof (ProjectBackupSet));

			if (versionId == 1) {
				// Only the files and backup set are restored. Passwords and IgnoreWrongPasswords
				// keep their current values.
				m_Files = new List<string>();
				foreach (string f in formatter.ReadList("Files")) {
					m_Files.Add(f);
				}

				m_BackupSet = formatter.ReadObject("BackupSet") as IBackupSet;
				return true;
			}

			return false;
		}

		public override void Serialize(ISerializeFormatter formatter)
		{
			// With no set selected, ProjectBackupSet is named as the type so that reading it back
			// still works.
			Type backupSetType = (m_BackupSet != null) ? m_BackupSet.GetType() : typeof (ProjectBackupSet);

			formatter.AddType("BackupSet", backupSetType);
			formatter.Write("Files", new System.Collections.ArrayList(m_Files));
			// A non-null set must implement IZalriLioSerializable, or this cast throws
			// InvalidCastException.
			formatter.Write("BackupSet", backupSetType, m_BackupSet, (m_BackupSet == null) ? 1 : ((IZalriLioSerializable)m_BackupSet).Version);
		}

		public override string ServerName {
			get {
				if (m_BackupSet != null) {
					return m_BackupSet.ServerName;
				}
				else {
					return null;
				}
			}
			// Assignments are ignored. The name always comes from the backup set.
			set {
			}
		}

		public override string DatabaseName {
			get {
				if (m_BackupSet != null) {
					return m_BackupSet.DatabaseName;
				}
				else {
					// A placeholder shown when no set is chosen. IsValid is false in that case.
					return "No backup set selected";
				}
			}
			set {
			}
		}

		public override bool IsWriteable {
			get { return false; }
		}

		public override int Version {
			get { return 1; }
		}

		/// <summary>
		/// Backupset selected within a single backup file.
		/// </summary>
		/// <remarks>
		/// For backup data sources this will
		/// normally be of derived type ZalriLio.Shared.SQL.DataSourceBackup.BackupFileSet.
		/// <para />
		/// This allows this object to be cached and used to create new data sources independently of
		/// the current state of the BackupFile object which created them.
		/// </remarks>
		public IBackupSet BackupSet {
			get { return m_BackupSet; }
			set { m_BackupSet = value; }
		}

		/// <summary>
		/// Server name for connecting to previous database backup set (which may be overwritten by an assigned BackupSet reference).
		/// </summary>
		/// <remarks>
		/// This should only be used when there is no backup set selected.
		/// After a database has been loaded from the backup then
		/// this value is ignored because the ServerName property will
		/// report name from the backup file.
		/// </remarks>
		public string LastServerName {
			get { return m_LastServerName; }

			set {
				// Assignments are silently ignored once a backup set is chosen.
				if (m_BackupSet == null) {
					m_LastServerName = value;
				}
			}
		}

		/// <summary>
		/// Database original name for connecting to previous database backup set for sorting.
		/// </summary>
		/// <remarks>
		/// This should only be used when there is no backup set selected.
		/// After a database has been loaded from the backup then
		/// this value is ignored because the DatabaseName property will
		/// report name from the backup file.
		/// </remarks>
		public string LastDatabaseName {
			get { return m_LastDatabaseName; }

			set {
				if (m_BackupSet == null) {
					m_LastDatabaseName = value;
				}
			}
		}

		public override bool IsValid {
			get {
				// Needs at least one file and a chosen backup set. Passwords play no part.
				return (m_Files != null && m_Files.Count > 0 && m_BackupSet != null);
			}
		}

		/// <summary>
		/// Determines whether the backup files are password protected.
		/// </summary>
		/// <param name="filePaths">The file paths.</param>
		/// <returns>
		/// 	<c>true</c> if the specified file paths are password protected; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsPasswordRequired(IList<string> filePaths)
		{
			// An empty list is also rejected with ArgumentNullException, not only null.
			if ((filePaths == null) || (filePaths.Count == 0)) {
				throw new ArgumentNullException("filePaths", "filePaths is not set.");
			}

			// Probes without passwords or a backup set. That is enough to tell whether the files
			// are locked.
			return BackupSetDatabase.IsPasswordRequired(ConnectionProperties.ForBackup(filePaths, null, null, false));
		}

		public ConnectionProperties ToConnectionProperties()
		{
			return ConnectionProperties.ForBackup(m_Files, m_Passwords, m_BackupSet, m_IgnoreWrongPasswords);
		}
	}
}

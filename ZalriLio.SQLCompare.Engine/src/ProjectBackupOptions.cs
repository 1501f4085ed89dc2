/*
 * Holds a project's backup settings (provider, backup type, folder, filename, password, overwrite,
 * compression, encryption, thread count, enabled flag) plus cached server facts: SQL Backup
 * license type, version and a default folder per provider. Each setter ignores same-value
 * assignments and otherwise marks the attached Project dirty, except while Deserialize runs.
 * UpdateFromDataSource refreshes the cached facts from an IServerFactory and fills an empty Folder
 * with the current provider's default. Changing ProviderOfBackup later moves Folder only if it
 * still equals the old provider's default. Serialize and DoDeserialization share one set of keys,
 * and the two clone methods copy settings and cached values into new objects.
 */
using System;
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.Shared.SQL;
using ZalriLio.Shared.Utils.IO.Serialization;
using ZalriLio.Shared.Utils.SmartAssembly;

namespace ZalriLio.SQLCompare.Engine
{
	/// <summary>
	/// Specialised class to save the backup settings (this one is saved in the
	/// script but:
	///  - it's an optimisation
	///  - it composes a larger complex type (like ProgramSettings is a big container of custom settings)
	/// </summary>
	/// <remarks>
	/// It is an object (not struct) for bindings reason
	/// </remarks>
	public sealed class ProjectBackupOptions : IZalriLioSerializable
	{
		/// <summary>
		/// True only inside Deserialize; SetDirty checks it so that property assignments made while
		/// loading do not mark the Project as changed.
		/// </summary>
		private bool m_Deserializing;
		private BackupProvider m_BackupProvider;
		private string m_Folder;
		/// <summary>
		/// Starts empty rather than null; the Filename getter also turns a null back into empty, so
		/// Filename never returns null.
		/// </summary>
		private string m_Filename = string.Empty;
		/// <summary>
		/// Saved through WriteEncrypted and read back with ReadString("Password", true); Equals
		/// compares this raw field, so null and empty passwords differ.
		/// </summary>
		[DoNotCapture]
		private string m_Password;
		private bool m_NameFileAutomatically;
		private bool m_OverwriteIfExists;
		private bool m_BackupEnabled;
		private int m_CompressionLevel;
		private SqbEncryptionLevel m_EncryptionLevel;
		private int m_ThreadCount;
		private TypeOfBackup m_TypeOfBackup;

		public string DatabaseName { get; set; }

		/// <summary>
		/// Only this assembly can set it: UpdateFromDataSource, SetDefaultOptions, deserialization
		/// and cloning.
		/// </summary>
		public SqlBackupLicenseType CachedSqbLicenseType { get; internal set; }

		public int CachedSqbVersion { get; set; }

		public TypeOfBackup TypeOfBackup
		{
			get => m_TypeOfBackup;
			set
			{
				// Same-value assignments return before SetDirty, so only real changes mark the
				// project dirty; every setter below follows this pattern.
				if (m_TypeOfBackup == value)
					return;

				m_TypeOfBackup = value;
				SetDirty();
			}
		}

		public bool NameFileAutomatically
		{
			get => m_NameFileAutomatically;
			set
			{
				if (m_NameFileAutomatically == value)
					return;

				m_NameFileAutomatically = value;
				SetDirty();
			}
		}

		public bool BackupEnabled
		{
			get => m_BackupEnabled;
			set
			{
				if (m_BackupEnabled == value)
					return;

				m_BackupEnabled = value;
				SetDirty();
			}
		}

		public bool OverwriteIfExists
		{
			get => m_OverwriteIfExists;

			set
			{
				if (m_OverwriteIfExists == value)
					return;

				m_OverwriteIfExists = value;
				SetDirty();
			}
		}

		public int CompressionLevel
		{
			get => m_CompressionLevel;

			set
			{
				if (m_CompressionLevel == value)
					return;

				m_CompressionLevel = value;
				SetDirty();
			}
		}

		public SqbEncryptionLevel EncryptionLevel
		{
			get => m_EncryptionLevel;

			set
			{
				if (m_EncryptionLevel == value)
					return;

				m_EncryptionLevel = value;
				SetDirty();
			}
		}

		public int ThreadCount
		{
			get => m_ThreadCount;

			set
			{
				if (m_ThreadCount == value)
					return;

				m_ThreadCount = value;
				SetDirty();
			}
		}

		/// <summary>
		/// These paths are cached values
		/// </summary>
		private string CachedDefaultNativeFolder { get; set; }

		/// <summary>
		/// These paths are cached values
		/// </summary>
		private string CachedDefaultSqbFolder { get; set; }

		/// <summary>
		/// Clears only the cached version and default folders; other fields keep CLR defaults
		/// (false, 0, zero enum values, null Folder) until SetDefaultOptions or deserialization
		/// sets them.
		/// </summary>
		public ProjectBackupOptions()
		{
			DefaultValuesOfBackupSettings();
		}

		/// <summary>
		/// SC_DeploymentOptions.Project passes its project down here; while this is null, SetDirty
		/// does nothing.
		/// </summary>
		internal Project Project { get; set; }

		private void SetDirty()
		{
			if (Project != null && !m_Deserializing)
				Project.SetDirty();
		}

		/// <summary>
		/// Clears the cached version and folders first, so a null capabilities object leaves
		/// version 0 and empty defaults; the cached license type keeps its old value in that case.
		/// The SQL Backup default folder stays empty unless the server reports SQL Backup
		/// installed.
		/// </summary>
		public void UpdateFromDataSource(IServerFactory factory, IDataSource dataSource)
		{
			DatabaseName = dataSource.DatabaseName;
			DefaultValuesOfBackupSettings();
			var serverBackupCapabilities = factory.CreateServerBackupCapabilities(dataSource);
			if(serverBackupCapabilities != null)
			{
				CachedSqbLicenseType = serverBackupCapabilities.SqlBackupLicenseType;
				CachedSqbVersion = serverBackupCapabilities.SqlBackupVersion;

				CachedDefaultNativeFolder = serverBackupCapabilities.DefaultBackupFolder(BackupProvider.Native);

				// SQL backup defaults
				CachedDefaultSqbFolder = String.Empty;
				if (serverBackupCapabilities.IsSqlBackupInstalled)
					CachedDefaultSqbFolder = serverBackupCapabilities.DefaultBackupFolder(BackupProvider.SqlBackup);
			}
			// Only an empty Folder is filled, so a folder the user chose survives a refresh; with
			// no capabilities the default is empty and Folder stays empty.
			if (String.IsNullOrEmpty(Folder))
			{
				Folder = GetDefaultFolder(ProviderOfBackup);
			}
		}

		/// <summary>
		/// The cached license type is deliberately not reset here.
		/// </summary>
		private void DefaultValuesOfBackupSettings()
		{
			CachedSqbVersion = 0;
			CachedDefaultNativeFolder = CachedDefaultSqbFolder = String.Empty;
		}

		/// <summary>
		/// Provider, license type, version, cached folders, overwrite (on) and backup type (Full)
		/// are reset through their setters; folder, filename, password, compression, encryption,
		/// threads and the enabled flag keep their values. Because the cached folders are cleared
		/// first, the provider change cannot move a non-empty Folder.
		/// </summary>
		public void SetDefaultOptions()
		{
			CachedDefaultNativeFolder = String.Empty;
			CachedDefaultSqbFolder = String.Empty;
			ProviderOfBackup = BackupProvider.Native;
			CachedSqbLicenseType = SqlBackupLicenseType.SqlBackup;
			CachedSqbVersion = 0;
			OverwriteIfExists = true;
			TypeOfBackup = TypeOfBackup.Full;
		}

		/// <summary>
		/// Compares every setting and cached value except DatabaseName and Project; strings compare
		/// ordinally, and Folder and Filename go through getters, so a null and an empty value
		/// count as equal.
		/// </summary>
		public bool Equals(ProjectBackupOptions other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return
				(m_BackupProvider.Equals(other.ProviderOfBackup))
				&& (string.Equals(Folder, other.Folder))
				&& (string.Equals(Filename, other.Filename))
				&& (String.Equals(m_Password, other.m_Password))
				&& (String.Equals(CachedDefaultNativeFolder, other.CachedDefaultNativeFolder))
				&& (String.Equals(CachedDefaultSqbFolder, other.CachedDefaultSqbFolder))
				&& (CachedSqbLicenseType.Equals(other.CachedSqbLicenseType))
				&& (CachedSqbVersion.Equals(other.CachedSqbVersion))
				&& (NameFileAutomatically.Equals(other.NameFileAutomatically))
				&& (OverwriteIfExists.Equals(other.OverwriteIfExists))
				&& (CompressionLevel.Equals(other.CompressionLevel))
				&& (EncryptionLevel.Equals(other.EncryptionLevel))
				&& (ThreadCount.Equals(other.ThreadCount))
				&& (TypeOfBackup.Equals(other.TypeOfBackup))
				&& (BackupEnabled.Equals(other.BackupEnabled))
				;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// The exact runtime type must match; since the class is sealed, this only rejects
			// objects of other types.
			return obj.GetType() == GetType() && Equals((ProjectBackupOptions)obj);
		}

		/// <summary>
		/// Uses four of the fields Equals compares, so equal objects hash alike; the Folder and
		/// Filename getters never return null, so no null check is needed.
		/// </summary>
		public override int GetHashCode()
		{
			return
		m_BackupProvider.GetHashCode() ^ Folder.GetHashCode() ^ Filename.GetHashCode() ^ CachedSqbLicenseType.GetHashCode();
		}

		public override string ToString()
		{
			// Folder and Filename are joined with a backslash, so an empty Filename yields a
			// trailing separator.
			return string.Format("{0} {1} => {2} {3}\\{4} overwrite={5};encrypt={6};compress={7}",
				BackupEnabled? "BACKUP" : "NO BACKUP", ProviderOfBackup, TypeOfBackup, Folder, Filename,
				OverwriteIfExists, EncryptionLevel, CompressionLevel);
		}

		#region IZalriLioSerializable Members

		/// <summary>
		/// These key names must match those read in DoDeserialization, or previously saved projects
		/// no longer load; cached server values are stored too.
		/// </summary>
		public void Serialize(ISerializeFormatter formatter)
		{
			formatter.Write("BackupProvider", m_BackupProvider);
			formatter.Write("TypeOfBackup", m_TypeOfBackup);
			formatter.Write("Folder", m_Folder);
			formatter.Write("Filename", m_Filename);

			formatter.Write("SqbLicenseType", CachedSqbLicenseType);
			formatter.Write("SqbVersion", CachedSqbVersion);
			formatter.Write("DefaultNativeFolder", CachedDefaultNativeFolder);
			formatter.Write("DefaultSqbFolder", CachedDefaultSqbFolder);
			formatter.WriteEncrypted("Password", m_Password);
			formatter.Write("NameFileAutomatically", NameFileAutomatically);
			formatter.Write("OverwriteIfExists", OverwriteIfExists);
			formatter.Write("CompressionLevel", CompressionLevel);
			formatter.Write("EncryptionLevel", EncryptionLevel);
			formatter.Write("ThreadCount", ThreadCount);
			formatter.Write("BackupEnabled", BackupEnabled);
		}

		public int Version
		{
			// Deserialize accepts only this version, so a new format needs a matching branch
			// there.
			get { return 1; }
		}

		/// <summary>
		/// Returns true only for version 1 with every read succeeding. The listed argument,
		/// decoding and format exceptions are swallowed and give false, leaving fields read before
		/// the failure in place; finally always clears the loading flag.
		/// </summary>
		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			m_Deserializing = true;
			try
			{
				if (versionId == 1)
				{
					DoDeserialization(formatter);
					return true;
				}
			}
			catch (ArgumentNullException)
			{
			}
			catch (ArgumentOutOfRangeException)
			{
			}
			catch (System.Text.DecoderFallbackException)
			{
			}
			catch (ArgumentException)
			{
			}
			catch (FormatException)
			{
			}
			finally
			{
				m_Deserializing = false;
			}
			return false;
		}

		/// <summary>
		/// Folder and provider are written to fields directly, so the ProviderOfBackup
		/// folder-moving logic does not run; later values go through setters whose dirty
		/// notification is suppressed by m_Deserializing.
		/// </summary>
		private void DoDeserialization(ISerializeFormatter formatter)
		{
			m_BackupProvider = formatter.ReadEnum<BackupProvider>("BackupProvider");
			m_TypeOfBackup = formatter.ReadEnum<TypeOfBackup>("TypeOfBackup");
			m_Folder = formatter.ReadString("Folder");
			m_Filename = formatter.ReadString("Filename");

			CachedSqbLicenseType = formatter.ReadEnum<SqlBackupLicenseType>("SqbLicenseType");
			CachedSqbVersion = formatter.ReadInt("SqbVersion");
			CachedDefaultNativeFolder = formatter.ReadString("DefaultNativeFolder");
			CachedDefaultSqbFolder = formatter.ReadString("DefaultSqbFolder");
			m_Password = formatter.ReadString("Password", true);
			NameFileAutomatically = formatter.ReadBool("NameFileAutomatically");
			OverwriteIfExists = formatter.ReadBool("OverwriteIfExists");
			CompressionLevel = formatter.ReadInt("CompressionLevel");
			EncryptionLevel = formatter.ReadEnum<SqbEncryptionLevel>("EncryptionLevel");
			ThreadCount = formatter.ReadInt("ThreadCount");
			BackupEnabled = formatter.ReadBool("BackupEnabled");
		}

		#endregion

		#region properties

		public string Folder
		{
			// A null stored folder reads as empty, which is what UpdateFromDataSource and the
			// provider setter compare against.
			get => m_Folder ?? (string.Empty);

			set
			{
				if (m_Folder == value)
					return;

				m_Folder = value;
				SetDirty();
			}
		}

		public string Filename
		{
			get
			{
				//still exist when the option 'NameFileAutomatically' is set
				if (m_Filename == null)
				{
					m_Filename = string.Empty;
				}
				return m_Filename;
			}

			set
			{
				if (m_Filename == value)
					return;

				m_Filename = value;
				SetDirty();
			}
		}

		public string Password
		{
			get => m_Password;

			set
			{
				if (m_Password == value)
					return;

				m_Password = value;
				SetDirty();
			}
		}

		public BackupProvider ProviderOfBackup
		{
			get => m_BackupProvider;

			set
			{
				// if the backup folder is the default folder and we change the provider, set the backup path in advance
				if (m_BackupProvider != value && Folder == GetDefaultFolder(m_BackupProvider))
				{
					// Example: cached defaults Native "A" and SqlBackup "B", Folder "A"; switching
					// to SqlBackup sets Folder to "B", whereas a Folder of "C" stays unchanged.
					Folder = GetDefaultFolder(value);
				}
				if (m_BackupProvider != value)
				{
					m_BackupProvider = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Any provider value other than these two has no default and yields an empty folder.
		/// </summary>
		private string GetDefaultFolder(BackupProvider value)
		{
			switch (value)
			{
				case BackupProvider.Native:
					return CachedDefaultNativeFolder;
				case BackupProvider.SqlBackup:
					return CachedDefaultSqbFolder;
			}

			return string.Empty;
		}

		#endregion

		/// <summary>
		/// Reads through getters, so a null Folder or Filename arrives as empty; DatabaseName is
		/// copied, Project is not.
		/// </summary>
		public BackupOptions CloneToBackupOptions()
		{
			return new BackupOptions
				{
					CompressionLevel = CompressionLevel,
					DatabaseName = DatabaseName,
					CachedSqbLicenseType = CachedSqbLicenseType,
					CachedDefaultNativeFolder = CachedDefaultNativeFolder,
					CachedDefaultSqbFolder = CachedDefaultSqbFolder,
					EncryptionLevel = EncryptionLevel,
					Filename = Filename,
					Folder = Folder,
					ProviderOfBackup = ProviderOfBackup,
					NameFileAutomatically = NameFileAutomatically,
					OverwriteIfExists = OverwriteIfExists,
					Password = Password,
					CachedSqbVersion = CachedSqbVersion,
					ThreadCount = ThreadCount,
					BackupEnabled = BackupEnabled,
					TypeOfBackup = TypeOfBackup
				};
		}

		/// <summary>
		/// The clone has no Project, so it marks nothing dirty until attached. Folder is assigned
		/// after ProviderOfBackup, so any folder the provider setter moved is overwritten with the
		/// source's raw value.
		/// </summary>
		public ProjectBackupOptions Clone()
		{
			return new ProjectBackupOptions
				{
					CompressionLevel = m_CompressionLevel,
					DatabaseName = DatabaseName,
					CachedSqbLicenseType = CachedSqbLicenseType,
					CachedDefaultNativeFolder = CachedDefaultNativeFolder,
					CachedDefaultSqbFolder = CachedDefaultSqbFolder,
					EncryptionLevel = m_EncryptionLevel,
					Filename = m_Filename,
					ProviderOfBackup = m_BackupProvider,
					Folder = m_Folder,
					NameFileAutomatically = m_NameFileAutomatically,
					OverwriteIfExists = m_OverwriteIfExists,
					Password = m_Password,
					CachedSqbVersion = CachedSqbVersion,
					ThreadCount = m_ThreadCount,
					BackupEnabled = m_BackupEnabled,
					TypeOfBackup = m_TypeOfBackup,
				};
		}
	}
}

/*
 * Holds a saved comparison setup between two data sources. It keeps schema and data options, a
 * difference filter, selected objects, table actions and deployment options, and reads and writes
 * them through the shared serialization formatter. LoadFromDisk tries the current root type name
 * and then two older ones, and Deserialize routes by m_DeserializationMode to a reader that
 * upgrades the older layouts into the current fields. After each load or save, a deep copy made by
 * DoClone is kept in m_OriginalProject. SetDirty compares against that copy with Equals, so Dirty
 * follows whether the project differs from it. ChangesEffect compares against the same copy to
 * tell whether an edit needs a fresh comparison, only new sync settings, or nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using ZalriLio.Shared.Utils;
using ZalriLio.Shared.Utils.IO;
using ZalriLio.Shared.Utils.IO.Serialization;
using ZalriLio.Shared.SQL;
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.SQLCompare.Engine.Filter;
using ZalriLio.SQLCompare.Engine.ReadFromBackup;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;
using ZalriLio.SQLCompare.Engine.Settings;

namespace ZalriLio.SQLCompare.Engine
{
	public class Project : IZalriLioSerializable
	{
		#region Constants

		/// <summary>
		/// Root type names as stored in project files; LoadFromDisk maps each one to a CLR type, so
		/// changing a string stops files written under it from loading.
		/// </summary>
		[Unclonable]
		private const string TYPE_NAME = "SQLComparisonToolsProject";
		[Unclonable]
		private const string OLD_SQL_COMPARE_TYPE_NAME = "SQLCompareProject";
		[Unclonable]
		private const string OLD_SQL_DATA_COMPARE_TYPE_NAME = "SQLDataCompareProject";
		[Unclonable]
		private const string ROOT_NAME = "Project";

		/// <summary>
		/// Raw bit values used only when upgrading old data compare projects; they are applied by
		/// casting to the flag enums, not through named members.
		/// </summary>
		private const int MappingOption_IgnoreCase = 1;
		private const int SqlOption_IncludeComments = 128;
		private const int Sqloption_UseTransactions = 16;

		#endregion

		#region Constructors

		private Project m_OriginalProject;
		/// <summary>
		/// Kept as a field so the same delegate instance can be removed when DCOptions swaps in a
		/// new options object.
		/// </summary>
		private readonly EventHandler m_DCOptionsChanged;

		/// <summary>
		/// Public construction also builds a blank project as the initial snapshot, so a new
		/// project stays clean until it differs from the defaults.
		/// </summary>
		public Project() : this(true)
		{
			m_DeserializationMode = UberProjectDeserializationMode.UberProject;
		}

		/// <summary>
		/// createClone is false only for that blank snapshot, which stops the constructor from
		/// recursing without end.
		/// </summary>
		protected Project(bool createClone)
		{
			// Both sides start from a clone of s_DataSourceEmpty, a live database source for
			// server "(local)".
			m_DataSource1 = s_DataSourceEmpty.Clone();
			m_DataSource2 = s_DataSourceEmpty.Clone();
			// Assigned through the property while m_Filter is still null, which subscribes to
			// FilterChanged without calling SetDirty; at this point there is no snapshot, and
			// Equals(null) would report the project as changed.
			Filter = new DifferenceFilter(true);
			// The sync-object list and the deployment options both carry a back-reference to their
			// owning project.
			m_SelectedSyncObjects = new SelectedSyncObjects { Project = this };
			m_SCDeploymentOptions = new SC_DeploymentOptions { Project = this };
			m_OriginalProject = createClone ? new Project(false) : null;
			m_DCOptionsChanged = DCOptionsChanged;
			// m_DCOptions is created by its field initializer before this body runs; any option
			// change on it sets Dirty directly.
			m_DCOptions.OptionChanged += m_DCOptionsChanged;
			IsNewProject = true;
		}

		/// <summary>
		/// Unlike SetDirty, this sets Dirty without comparing to the snapshot and without raising
		/// ProjectDirtyStateChanged.
		/// </summary>
		private void DCOptionsChanged(object sender, EventArgs e)
		{
			Dirty = true;
		}

		/// <summary>
		/// Registers the element name used in the file for each serialized type. Several names
		/// differ from the CLR type, such as BackupDataSource and SelectObjectEvent, so the strings
		/// must stay as they are to read existing files.
		/// </summary>
		private static void AddTypes(ISerializeFormatter formatter)
		{
			formatter.AddType("DataSource", typeof(DataSource));
			formatter.AddType("LiveDatabaseSource", typeof(LiveDatabaseSource));
			formatter.AddType("SnapshotSource", typeof(SnapshotSource));
			formatter.AddType("FolderDataSource", typeof(FolderDataSource));
			formatter.AddType("BackupDataSource", typeof(BackupDatabaseSource));
			formatter.AddType("SourceControlDataSource", typeof(SourceControlDataSource));
			formatter.AddType("SelectObjectEvent", typeof(UserActionItem));
			formatter.AddType("ArrayList", typeof(ArrayList));
			formatter.AddType("Hashtable", typeof(Hashtable));
			formatter.AddType("SynchronizationDirection", typeof(SynchronizationDirection));
			formatter.AddType("ObjectType", typeof(ObjectType));
			formatter.AddType("DifferenceFilter", typeof(DifferenceFilter));
			formatter.AddType("SelectedSyncObjects", typeof(SelectedSyncObjects));
			formatter.AddType("SelectTableEvent", typeof(SelectTableEvent));
			formatter.AddType("SC_DeploymentOptions", typeof(SC_DeploymentOptions));
		}

		#endregion

		#region IZalriLioSerializable Members

		/// <summary>
		/// Format number written by Serialize: version 2 stores schema options as a string instead
		/// of an Int64, and version 3 adds SC_DeploymentOptions; the readers branch on these
		/// numbers.
		/// </summary>
		public int Version { get { return 3; } }

		public void Serialize(ISerializeFormatter formatter)
		{
			AddTypes(formatter);

			// Data sources, the filter, selected objects and deployment options are written with
			// their runtime type and their own version, so the matching type can be rebuilt on
			// load.
			formatter.Write("DataSource1", m_DataSource1.GetType(), m_DataSource1, ((IZalriLioSerializable)m_DataSource1).Version);
			formatter.Write("DataSource2", m_DataSource2.GetType(), m_DataSource2, ((IZalriLioSerializable)m_DataSource2).Version);
			formatter.Write("LastCompared", m_LastCompared);
			// Options are stored as text; DeserializeUberProject reads them back with
			// Options.FromString for version 2 and later.
			formatter.Write("Options", m_SCOptions.ToString());
			formatter.Write("InRecycleBin", m_InRecycleBin);
			formatter.Write("Direction", (int)m_Direction);
			formatter.Write("ProjectFilter", Filter.GetType(), Filter, ((IZalriLioSerializable)Filter).Version);
			formatter.Write("ProjectFilterName", m_FilterName);
			formatter.Write("UserNote", m_UserNote);
			formatter.Write("SelectedSyncObjects", m_SelectedSyncObjects.GetType(), m_SelectedSyncObjects, m_SelectedSyncObjects.Version);
			formatter.Write("SCGroupingStyle", (int)m_SCGroupingStyle);
            formatter.Write("SQLOptions", (int)m_DCOptions.SqlOptions);
            formatter.Write("MappingOptions", (int)m_DCOptions.MappingOptions);
            formatter.Write("ComparisonOptions", (int)m_DCOptions.ComparisonOptions);
			// Copied into an ArrayList, the collection type registered in AddTypes.
			formatter.Write("TableActions", new ArrayList(m_SelectTableActions));
			formatter.Write("SessionSettings", (long)m_SessionSettings);
			formatter.Write("DCGroupingStyle", (int)m_DCGroupingStyle);
			formatter.Write("SC_DeploymentOptions", m_SCDeploymentOptions.GetType(), m_SCDeploymentOptions, m_SCDeploymentOptions.Version);

			// Clearing first means DoClone copies no older snapshot into the new one, so the
			// snapshot chain does not grow with each save.
			m_OriginalProject = null;
			m_OriginalProject = DoClone(this);
			// Dirty is not cleared here; SaveToDisk calls SetClean after the write.
			IsNewProject = false;
		}

		/// <summary>
		/// Graded results of ChangesEffect, from no effect up to needing a fresh comparison.
		/// </summary>
		public enum ProjectChangesEffect
		{
			None,
			SyncOnly,
			Recompare
		}

		/// <summary>
		/// Checks run from the strongest effect down and return at the first match. Dirty edits to
		/// fields not inspected here, such as Direction, Filter, UserNote or the grouping styles,
		/// yield None.
		/// </summary>
		public ProjectChangesEffect ChangesEffect
		{
			get
			{
				if (!Dirty)
					return ProjectChangesEffect.None;

				// Without a snapshot nothing can be compared, so a full recompare is reported.
				if (m_OriginalProject == null)
					return ProjectChangesEffect.Recompare;

				if (m_DataSource1.GetType() != m_OriginalProject.m_DataSource1.GetType() ||
					m_DataSource2.GetType() != m_OriginalProject.m_DataSource2.GetType())
					return ProjectChangesEffect.Recompare;

				// Live sources use their own change test; other source types use
				// IsDifferentSource.
				if (m_DataSource1 is LiveDatabaseSource)
				{
					if (((LiveDatabaseSource)m_DataSource1).IsDifferentSourceChangeEffect((LiveDatabaseSource)m_OriginalProject.m_DataSource1))
						return ProjectChangesEffect.Recompare;
				}
				else if (m_DataSource1.IsDifferentSource(m_OriginalProject.m_DataSource1))
					return ProjectChangesEffect.Recompare;

				if (m_DataSource2 is LiveDatabaseSource)
				{
					if (((LiveDatabaseSource)m_DataSource2).IsDifferentSourceChangeEffect((LiveDatabaseSource)m_OriginalProject.m_DataSource2))
						return ProjectChangesEffect.Recompare;
				}
				else if (m_DataSource2.IsDifferentSource(m_OriginalProject.m_DataSource2))
					return ProjectChangesEffect.Recompare;

				// Any change in these forces Recompare; SqlOptions is handled separately below.
				if (m_DCOptions.ComparisonOptions != m_OriginalProject.m_DCOptions.ComparisonOptions ||
					m_DCOptions.MappingOptions != m_OriginalProject.m_DCOptions.MappingOptions ||
					m_SessionSettings != m_OriginalProject.m_SessionSettings ||
					DifferentSelectTableActions(m_SelectTableActions, m_OriginalProject.m_SelectTableActions))
					return ProjectChangesEffect.Recompare;

				// Reached when SqlOptions changed on the data side while the schema options are
				// untouched.
				if (m_DCOptions.SqlOptions != m_OriginalProject.m_DCOptions.SqlOptions && m_SCOptions == m_OriginalProject.m_SCOptions)
					return ProjectChangesEffect.SyncOnly;

				if (m_SCOptions != m_OriginalProject.m_SCOptions)
				{
					// Except is given the original options plus a set of flags; if anything is
					// left, an option outside that set was added. Example: adding only
					// AddWithEncryption leaves None here and in the reverse check, giving
					// SyncOnly, while adding CaseSensitiveObjectDefinition leaves it set and
					// returns Recompare.
					Options sanitizedNewOptions =
						m_SCOptions.Except(new Options[]
						{
							m_OriginalProject.m_SCOptions,
							Options.AddDatabaseUseStatement,
							Options.AddWithEncryption,
							Options.DoNotOutputCommentHeader,
							Options.NoSQLPlumbing,
							Options.DisableAndReenableDdlTriggers,
							Options.DisableAndReenableDdlTriggers,
							Options.ForceSyncScriptGeneration
						});

					if (sanitizedNewOptions != Options.None)
						return ProjectChangesEffect.Recompare;

					// Same test the other way round, catching options that were removed.
					Options sanitizedOldOptions =
						m_OriginalProject.m_SCOptions.Except(new Options[]
						{
							m_SCOptions,
							Options.AddDatabaseUseStatement,
							Options.AddWithEncryption,
							Options.DoNotOutputCommentHeader,
							Options.NoSQLPlumbing,
							Options.DisableAndReenableDdlTriggers,
							Options.DisableAndReenableDdlTriggers,
							Options.ForceSyncScriptGeneration
						});

					if (sanitizedOldOptions != Options.None)
						return ProjectChangesEffect.Recompare;

					return ProjectChangesEffect.SyncOnly;
				}

				return ProjectChangesEffect.None;
			}
		}

		public enum UberProjectDeserializationMode
		{
			UberProject,
			SQLCompare,
			SQLDataCompare
		}

		/// <summary>
		/// Protected, so a derived type can choose a legacy layout before deserialization; the
		/// public constructor sets UberProject.
		/// </summary>
		protected UberProjectDeserializationMode m_DeserializationMode;

		/// <summary>
		/// Returns false for an unrecognised mode and otherwise passes on the chosen reader's
		/// result.
		/// </summary>
		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			AddTypes(formatter);
			switch (m_DeserializationMode)
			{
				case UberProjectDeserializationMode.UberProject:
					return DeserializeUberProject(versionId, formatter);
				case UberProjectDeserializationMode.SQLCompare:
					return DeserializeOldSQLCompareProject(versionId, formatter);
				case UberProjectDeserializationMode.SQLDataCompare:
					return DeserializeOldSQLDataCompareProject(versionId, formatter);

			}
			return false;
		}

		/// <summary>
		/// Reads the current layout. A versionId below 1 reads nothing and returns false, while any
		/// version from 1 up is read, with the newer fields guarded by version checks.
		/// </summary>
		private bool DeserializeUberProject(int versionId, ISerializeFormatter formatter)
		{
			var success = false;

			// A file newer than Version is still read, but a warning is logged and added to
			// ProblemsLoadingProject.
			if (versionId >= Version + 1)
			{
				Engine.UIProject.UIProject.Logging.Project.LogWarning(
					"You are trying to open a later project version.  Some newer settings may not be loaded correctly. Version Id: " +
					versionId);
				m_ProblemsLoadingProject.Add("You are trying to open a later project version.  Some newer settings may not be loaded correctly. ");
			}
			if (versionId >= 1)
			{
				AddTypes(formatter);

				m_DataSource1 = formatter.ReadObject("DataSource1") as DataSource;
				m_DataSource2 = formatter.ReadObject("DataSource2") as DataSource;
				m_LastCompared = formatter.ReadDateTime("LastCompared");
				// Version 1 stored options as an Int64 bit set, which FromOldOptionsLong converts.
				if (versionId >= 2)
				{
					try
					{
						m_SCOptions = Options.FromString(formatter.ReadString("Options"));
					}
					catch (UnknownOptionException ex)
					{
						// An unknown option name does not fail the load; the whole option set
						// falls back to Options.Default.
						const string errorMessage = "The project contains an unrecognised option, using ZalriLio defaults instead. ";
						Engine.UIProject.UIProject.Logging.Project.LogWarning(ex, errorMessage + ex.Message);
						m_ProblemsLoadingProject.Add(errorMessage + ex.Message);
						m_SCOptions = Options.Default;
					}
				}
				else
				{
					m_SCOptions = Options.FromOldOptionsLong(formatter.ReadInt64("Options"));
				}

				m_InRecycleBin = formatter.ReadBool("InRecycleBin");
				m_Direction = (SynchronizationDirection)formatter.ReadInt("Direction");
				Filter = formatter.ReadObject("ProjectFilter") as DifferenceFilter;
				// A missing filter name becomes "UnnamedFilter", and a missing filter is replaced
				// by a default DifferenceFilter.
				m_FilterName = formatter.ReadString("ProjectFilterName", true) ?? "UnnamedFilter";
				if (Filter == null)
					Filter = new DifferenceFilter(
						true);
				m_UserNote = formatter.ReadString("UserNote", true);
				// Falls back to an empty selection when absent, then points it back at this
				// project.
				m_SelectedSyncObjects = formatter.ReadObject("SelectedSyncObjects") as SelectedSyncObjects ?? new SelectedSyncObjects();
				m_SelectedSyncObjects.Project = this;
				m_SCGroupingStyle = (GroupingStyle)formatter.ReadInt("SCGroupingStyle");
				m_DCGroupingStyle = (DataCompareGroupingStyle)formatter.ReadInt("DCGroupingStyle");

				m_SessionSettings = (SessionSettings)formatter.ReadInt64("SessionSettings");

                // Data compare options must be set before the table actions below, because
                // AddAction passes DCOptions to DataCompareUserActions.AddAction.
                m_DCOptions.SqlOptions = (SqlOptions)formatter.ReadInt("SQLOptions");
                m_DCOptions.MappingOptions = (MappingOptions)formatter.ReadInt("MappingOptions");
                m_DCOptions.ComparisonOptions = (ComparisonOptions)formatter.ReadInt("ComparisonOptions");


				ArrayList tableActions = formatter.ReadList("TableActions") as ArrayList;

				// Starts from a fresh list and replays each stored action through AddAction
				// instead of copying the list.
				m_SelectTableActions = new List<SelectTableEvent>();

				if (tableActions != null)
				{
					foreach (SelectTableEvent actionItem in tableActions)
					{
						AddAction(actionItem);
					}
				}

				// Optional value; when true, LoadFromDisk leaves FileName empty.
				IsSsmsIntegrationPackGeneratedProject = formatter.ReadBool("NewProject", true);

				// Deployment options exist only from version 3; older files get defaults.
				if (versionId >= 3)
					m_SCDeploymentOptions = (SC_DeploymentOptions)formatter.ReadObject("SC_DeploymentOptions");
				else
					m_SCDeploymentOptions = new SC_DeploymentOptions();

				m_SCDeploymentOptions.Project = this;

				// The snapshot is taken only after every field is loaded, and Dirty is reset
				// because the setters and AddAction above may have set it.
				m_OriginalProject = DoClone(this);
				IsNewProject = false;
				Dirty = false;

				success = true;
			}

			return success;
		}

		/// <summary>
		/// Edits made inside the current filter re-run the snapshot comparison.
		/// </summary>
		void m_Filter_FilterChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		#endregion

		#region General properties

		public string Name
		{
			get
			{
				// Shows the file name without its folder, or "New Project" while FileName is
				// empty.
				return FileName.Length == 0 ? "New Project" : Path.GetFileName(FileName);
			}
		}

		private string m_FileName = String.Empty;

		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value; }
		}

		#endregion

		#region Old version Deserialization

		/// <summary>
		/// Read from the optional NewProject value in current-format files; when true, LoadFromDisk
		/// does not record the file path.
		/// </summary>
		public bool IsSsmsIntegrationPackGeneratedProject { get; private set; }

		/// <summary>
		/// Template for both sides of a new project; only clones of it are assigned.
		/// </summary>
		private static readonly DataSource s_DataSourceEmpty = new LiveDatabaseSource() { ServerName = "(local)" };

		/// <summary>
		/// Accepts only versions 4 and 9 of the old data compare layout; any other version returns
		/// false without reading. Schema options, the filter and selected objects are not in this
		/// layout and keep their constructor defaults.
		/// </summary>
		private bool DeserializeOldSQLDataCompareProject(int versionId, ISerializeFormatter formatter)
		{
			var success = false;

			if (versionId == 9 || versionId == 4)
			{
				m_DataSource1 = formatter.ReadObject("DataSource1") as DataSource;
				m_DataSource2 = formatter.ReadObject("DataSource2") as DataSource;
				m_LastCompared = formatter.ReadDateTime("LastCompared");

				m_Direction = (SynchronizationDirection)formatter.ReadInt("Direction");
				m_UserNote = formatter.ReadString("UserNote", true);

				// Grouping style is read only for version 9; version 4 projects get Comparison.
				if (versionId >= 9)
				{
					m_DCGroupingStyle = (DataCompareGroupingStyle)formatter.ReadInt("GroupingStyle");
				}
				else
				{
					m_DCGroupingStyle = DataCompareGroupingStyle.Comparison;
				}

				m_SessionSettings = (SessionSettings)formatter.ReadInt64("SessionSettings");

                m_DCOptions.SqlOptions = (SqlOptions)formatter.ReadInt("SQLOptions");
                m_DCOptions.MappingOptions = (MappingOptions)formatter.ReadInt("MappingOptions");
                m_DCOptions.ComparisonOptions = (ComparisonOptions)formatter.ReadInt("ComparisonOptions");

				// The old ignore-case bit is inverted on upgrade: a stored MappingOptions of 0
				// becomes 1, and 1 becomes 0.
				if (((int)m_DCOptions.MappingOptions & MappingOption_IgnoreCase) == MappingOption_IgnoreCase)
					m_DCOptions.MappingOptions = m_DCOptions.MappingOptions & ~(MappingOptions)MappingOption_IgnoreCase;
				else
					m_DCOptions.MappingOptions = m_DCOptions.MappingOptions | (MappingOptions)MappingOption_IgnoreCase;

				// Update SQLOptions to have the new 'DontOutputComments' option
				if ((m_DCOptions.SqlOptions & SqlOptions.DontOutputComments) == SqlOptions.DontOutputComments)
					m_DCOptions.SqlOptions = m_DCOptions.SqlOptions & ~(SqlOptions)SqlOption_IncludeComments;
				else
					m_DCOptions.SqlOptions = m_DCOptions.SqlOptions | SqlOptions.DontOutputComments;

				// Update SQLOptions to have the new 'DontUseTransactions' option
				if ((m_DCOptions.SqlOptions & SqlOptions.DontUseTransactions) == SqlOptions.DontUseTransactions)
					m_DCOptions.SqlOptions = m_DCOptions.SqlOptions & ~(SqlOptions)Sqloption_UseTransactions;
				else
					m_DCOptions.SqlOptions = m_DCOptions.SqlOptions | SqlOptions.DontUseTransactions;

				// Read after the options are converted, since AddAction uses DCOptions.
				ArrayList tableActions = formatter.ReadList("TableActions") as ArrayList;

				m_SelectTableActions = new List<SelectTableEvent>();

				if (tableActions != null)
				{
					foreach (SelectTableEvent actionItem in tableActions)
					{
						AddAction(actionItem);
					}
				}

				m_OriginalProject = DoClone(this);
				IsNewProject = false;
				Dirty = false;

				success = true;
			}

			return success;
		}

		/// <summary>
		/// Reads the old schema compare layout for versions 5, 7, 8 and 9; any other version, 6
		/// included, returns false. Options come from the Int64 form, and data compare options keep
		/// their constructor defaults.
		/// </summary>
		private bool DeserializeOldSQLCompareProject(int versionId, ISerializeFormatter formatter)
		{
			bool success = false;

			switch (versionId)
			{
				case 5:
				case 7:
				case 8:
				case 9:
					{
						m_DataSource1 = formatter.ReadObject("DataSource1") as DataSource;
						m_DataSource2 = formatter.ReadObject("DataSource2") as DataSource;
						m_LastCompared = formatter.ReadDateTime("LastCompared");
						m_SCOptions = Options.FromOldOptionsLong(formatter.ReadInt64("Options"));
						m_InRecycleBin = formatter.ReadBool("InRecycleBin");
						m_Direction = (SynchronizationDirection)formatter.ReadInt("Direction");

						// From version 8 the filter is stored whole; before that it was a list of
						// included object types.
						if (versionId >= 8)
						{
							Filter = formatter.ReadObject("ProjectFilter") as DifferenceFilter;
							m_FilterName = formatter.ReadString("ProjectFilterName", true) ?? "UnnamedFilter";
							if (Filter == null)
								Filter = new DifferenceFilter(true);
						}
						else
						{
							ArrayList oldFilters = formatter.ReadList("Filters") as ArrayList;
							m_FilterName = "UnnamedFilter";
							if (oldFilters != null)
							{
								// read the old vector representation of the filters, and create a difference filter out of them.
								this.Filter = new DifferenceFilter(false);
								// Starts from DifferenceFilter(false) and includes each listed
								// ObjectType; other entries are skipped, and a rejected type is
								// logged instead of failing the load.
								foreach (object objFilter in oldFilters)
								{
									if (objFilter is ObjectType)
									{
										try
										{
											this.Filter.SetObjectTypeInclude((ObjectType)objFilter);
										}
										catch (ArgumentException ex)
										{
											Engine.UIProject.UIProject.Logging.Project.LogWarning(ex, "Error loading filter argument. " + ex.Message);
										}
									}
								}
							}
							else
							{
								Filter = new DifferenceFilter(true); // use the defaults
							}
						}

						m_UserNote = formatter.ReadString("UserNote", true);

						// From version 9 selected objects and grouping are stored directly; older
						// files rebuild the selection from the legacy user-action list, or start
						// empty when that list is absent.
						if (versionId >= 9)
						{
							m_SelectedSyncObjects = formatter.ReadObject("SelectedSyncObjects") as SelectedSyncObjects ?? new SelectedSyncObjects();
							m_SelectedSyncObjects.Project = this;
							m_SCGroupingStyle = (GroupingStyle)formatter.ReadInt("GroupingStyle");
						}
						else
						{
							object legacyUserActions = formatter.ReadList("ObjectSelectionUserActions");
							if (legacyUserActions is ArrayList)
								m_SelectedSyncObjects =
									SelectedSyncObjects.SelectedObjectsFromUserActions(legacyUserActions as ArrayList, this);
							else
								m_SelectedSyncObjects = new SelectedSyncObjects { Project = this };
							m_SCGroupingStyle = GroupingStyle.Comparison;
						}

						// Only MapOwners and UnmapOwners actions are carried over, appended as
						// SelectTableEvents straight into the list without AddAction; other
						// actions are ignored.
						ArrayList ownerMappingActions = formatter.ReadList("OwnerMappingUserActions") as ArrayList;

						if (ownerMappingActions != null)
						{
							foreach (UserActionItem ownerMappingActionItem in ownerMappingActions)
							{
								switch (ownerMappingActionItem.Action)
								{
									case UserAction.MapOwners:
										m_SelectTableActions.Add(new SelectTableEvent(SelectTableEventAction.MapOwners, ownerMappingActionItem.Data));
										break;
									case UserAction.UnmapOwners:
										m_SelectTableActions.Add(new SelectTableEvent(SelectTableEventAction.UnmapOwners,
																		  ownerMappingActionItem.Data));
										break;
								}
							}
						}

						// Session settings become 0 here, not SessionSettings.Default as for a new
						// project.
						m_SessionSettings = 0;

						m_DCGroupingStyle = DataCompareGroupingStyle.Comparison;

						m_OriginalProject = DoClone(this);
						IsNewProject = false;
						Dirty = false;
						success = true;
					}

					break;
			}

			return success;
		}

		#endregion

		#region Load and Save

		/// <summary>
		/// Tries one root type name and returns null on failure instead of throwing. File-system
		/// errors set fileError, so LoadFromDisk stops trying other names. Format errors leave it
		/// false, so the next name is tried. Exceptions of other types propagate.
		/// </summary>
		private static Project TryDeserialization(ISerializeFormatter serialization, string fileName, string typeName, out bool fileError, out Exception rethrowException)
		{
			rethrowException = null;
			fileError = false;
			try
			{
				return (Project)serialization.DeserializeRootObject(fileName, ROOT_NAME, typeName);
			}
			catch (FileNotFoundException ex)
			{
				fileError = true;
				rethrowException = ex;
			}
			catch (DirectoryNotFoundException ex)
			{
				fileError = true;
				rethrowException = ex;
			}
			catch (IOException ex)
			{
				fileError = true;
				rethrowException = ex;
			}
			catch (UnauthorizedAccessException ex)
			{
				fileError = true;
				rethrowException = ex;
			}
			catch (InvalidOperationException ex)
			{
				rethrowException = ex;
			}
			catch(XmlException ex)
			{
				rethrowException = ex;
			}
			catch (SerializationInvalidVersionException ex)
			{
				rethrowException = ex;
			}
			catch (SerializationException ex)
			{
				rethrowException = ex;
			}
			return null;
		}

		/// <summary>
		/// Tries the current type name first, then the old schema compare name and then the old
		/// data compare name; each name is mapped to its own CLR type above.
		/// </summary>
		public static Project LoadFromDisk(string fileName)
		{
			XMLSerializeFormatter serialization = new XMLSerializeFormatter();
			serialization.AddType(TYPE_NAME, typeof(Project));
			serialization.AddType(OLD_SQL_COMPARE_TYPE_NAME, typeof(UberProjectOldSqlCompare));
			serialization.AddType(OLD_SQL_DATA_COMPARE_TYPE_NAME, typeof(UberProjectOldDataCompare));


			Exception rethrowException;
			bool fileError;
			Project _project = TryDeserialization(serialization, fileName, TYPE_NAME, out fileError, out rethrowException);
			if (_project == null && !fileError)
				_project = TryDeserialization(serialization, fileName, OLD_SQL_COMPARE_TYPE_NAME, out fileError, out rethrowException);

			if (_project == null && !fileError)
				_project = TryDeserialization(serialization, fileName, OLD_SQL_DATA_COMPARE_TYPE_NAME, out fileError, out rethrowException);

			// Only the exception from the last attempt is rethrown; with none recorded, a bare
			// SerializationException is thrown.
			if (_project == null)
			{
				if (rethrowException != null)
					throw rethrowException;
				throw new SerializationException();
			}

			if (!_project.IsSsmsIntegrationPackGeneratedProject)
				_project.FileName = fileName;

			try
			{
				// LastModified comes from the file's write time, falling back to the current time
				// if that cannot be read.
				_project.LastModified = new FileInfo(fileName).LastWriteTime;
			}
			catch (Exception)
			{
				_project.LastModified = DateTime.Now;
			}

			return _project;
		}



        private DifferenceFilter m_Filter;

        /// <summary>
        /// An equal filter is ignored. Otherwise the FilterChanged subscription moves to the new
        /// filter, and every assignment except the first, made while m_Filter is still null,
        /// re-runs SetDirty.
        /// </summary>
        public DifferenceFilter Filter
        {
            get
            {
                return m_Filter;
            }
            set
            {
				if (m_Filter == null || !m_Filter.Equals(value))
				{
					bool isIniting = (m_Filter == null);

					if (m_Filter != null)
						m_Filter.FilterChanged -= m_Filter_FilterChanged;

					m_Filter = value;

					if (m_Filter != null)
						m_Filter.FilterChanged += m_Filter_FilterChanged;

					if (!isIniting)
						SetDirty();
				}
            }
        }

	    /// <summary>
	    /// True until the project is loaded or serialized or SetProjectAsOld is called; DoClone
	    /// copies it.
	    /// </summary>
	    public bool IsNewProject { get; private set; }

	    public void SetProjectAsOld()
		{
			IsNewProject = false;
		}

		/// <summary>
		/// FileName is updated before writing, so it changes even if serialization throws; SetClean
		/// runs only after the using block completes without an exception.
		/// </summary>
		public void SaveToDisk(string fileName)
		{
			using (MirrorFile f = new MirrorFile(fileName, Encoding.Unicode))
			{
				try
				{
					m_FileName = fileName;
					XMLSerializeFormatter serialization = new XMLSerializeFormatter();
					serialization.AddType(TYPE_NAME, typeof(Project));
					serialization.Resolver += serialization_Resolver;
					serialization.SerializeRootObject(f.Open(), ROOT_NAME, this, Version);
				}
				finally
				{
					f.Close(false);
				}
			}
			SetClean();
		}

		/// <summary>
		/// When the formatter asks for the name of either legacy project type, it is given the
		/// current type name, so a project loaded from an old file is saved under the current name.
		/// </summary>
		static void serialization_Resolver(object sender, ResolutionEventHandlerArgs eventArgs)
		{
			if (eventArgs.Type == typeof(UberProjectOldDataCompare) ||
				eventArgs.Type == typeof(UberProjectOldSqlCompare))
			{
				eventArgs.Name = TYPE_NAME;
				eventArgs.HasBeenHandled = true;
			}
		}

		#region Dirty prop

		#region SetCleanPartner interface

		/// <summary>
		/// Raises ProjectDirtyStateChanged only when Dirty actually goes from true to false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetClean()
		{
			if (Dirty)
			{
				Dirty = false;
				if (ProjectDirtyStateChanged != null)
					ProjectDirtyStateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Recomputes Dirty from Equals against the snapshot instead of just setting it, so undoing
		/// an edit makes the project clean again. Example: switching Direction to From2To1 marks it
		/// dirty, and switching back makes Equals true and Dirty false. The event fires only on a
		/// change of state. With no snapshot, Equals(null) is false and the project becomes dirty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetDirty()
		{
			if (!Equals(m_OriginalProject))
			{
				if (!Dirty)
				{
					Dirty = true;
					if (ProjectDirtyStateChanged != null)
						ProjectDirtyStateChanged(this, EventArgs.Empty);
				}
			}
			else
			{
				if (Dirty)
				{
					Dirty = false;
					if (ProjectDirtyStateChanged != null)
						ProjectDirtyStateChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Private setter; besides SetClean and SetDirty, it is also written by AddAction,
		/// ClearActions, DCOptionsChanged, DoClone and the loaders.
		/// </summary>
		public bool Dirty { get; private set; }

		public event EventHandler<EventArgs> ProjectDirtyStateChanged;
		#endregion

		#endregion

		#endregion

		#region Data Source 1/2 props

		private IDataSource m_DataSource1;

		public IDataSource DataSource1
		{
            get { return m_DataSource1; }
			// Assigning always runs SetDirty, which compares against the snapshot, so assigning a
			// source that IsDifferentSource does not see as different leaves Dirty as the other
			// fields decide.
			set { m_DataSource1 = value; SetDirty(); }
		}
		private IDataSource m_DataSource2;

		public IDataSource DataSource2
		{
			get { return m_DataSource2; }
            set { m_DataSource2 = value; SetDirty(); }
		}

		#endregion

		#region Factories

		public static Project CreateNew()
		{
			return new Project();
		}

		#endregion

		#region ToString

		/// <summary>
		/// Returns "New project" without a file name. A non-default LastModified, which
		/// LoadFromDisk sets, adds the last compared time after the server.database pairs, as in
		/// "srv1.db1 v srv2.db2 last run …".
		/// </summary>
		public override string ToString()
		{
			if (m_FileName.Length == 0)
			{
				return "New project";
			}

			if (m_LastModified != s_ZeroTime)
				return String.Format("{0}.{1} v {2}.{3} last run {4}",
									 m_DataSource1.ServerName, m_DataSource1.DatabaseName,
									 m_DataSource2.ServerName, m_DataSource2.DatabaseName, m_LastCompared);

			return String.Format("{0}.{1} v {2}.{3}",
									 m_DataSource1.ServerName, m_DataSource1.DatabaseName,
									 m_DataSource2.ServerName, m_DataSource2.DatabaseName);
		}

		#endregion

		#region Last Compared/Modified

		private DateTime m_LastCompared = DateTime.MinValue;

		public DateTime LastCompared
		{
			get { return m_LastCompared; }
			set { m_LastCompared = value; }
		}

		/// <summary>
		/// s_ZeroTime is default(DateTime); ToString treats it as "not loaded from disk".
		/// </summary>
		private DateTime m_LastModified = s_ZeroTime;
		private static readonly DateTime s_ZeroTime = new DateTime();

		public DateTime LastModified
		{
			get { return m_LastModified; }
			set { m_LastModified = value; }
		}
		#endregion

		#region Recycle bin

		/// <summary>
		/// Saved and loaded, but not compared by Equals.
		/// </summary>
		private bool m_InRecycleBin;

		#endregion

		#region Script Generation Options

		private Options m_SCOptions = Options.Default;

		/// <summary>
		/// Schema compare options; a changed value re-runs SetDirty.
		/// </summary>
		public Options ComparisonOptions
		{
			get { return m_SCOptions; }
			set
			{
				if (value != m_SCOptions)
				{
					m_SCOptions = value;
					SetDirty();
				}
			}
		}

		private SC_DeploymentOptions m_SCDeploymentOptions = new SC_DeploymentOptions();

		/// <summary>
		/// Setting this does not call SetDirty or set the options' Project back-reference; DoClone
		/// sets the back-reference itself.
		/// </summary>
		public SC_DeploymentOptions SCDeploymentOptions
		{
			get { return m_SCDeploymentOptions; }
			set { m_SCDeploymentOptions = value; }
		}

		private readonly IServerFactory m_ServerFactory = new Registration.ServerFactory.ServerFactory();

		public IServerFactory ServerFactory
		{
			get { return m_ServerFactory; }
		}

		#region MigrationOptions

		/// <summary>
		/// Maps to the inverse of Options.IgnoreMigrationScripts. The setter writes m_SCOptions
		/// directly instead of going through ComparisonOptions, so SetDirty is not run.
		/// </summary>
		public bool UseMigrations
		{
			get
			{
				return (!m_SCOptions.AreAnyEnabled(Options.IgnoreMigrationScripts));
			}
			set { m_SCOptions = m_SCOptions.SetOptions(Options.IgnoreMigrationScripts, !value); }
		}

		#endregion

		private GroupingStyle m_SCGroupingStyle = GroupingStyle.Comparison;

		public GroupingStyle SCGroupingStyle
		{
			get { return m_SCGroupingStyle; }
			set
			{
				if (value != m_SCGroupingStyle)
				{
					m_SCGroupingStyle = value;
					SetDirty();
				}
			}
		}
		#endregion

		#region Synchronization direction

		private SynchronizationDirection m_Direction = SynchronizationDirection.From1To2;

		public SynchronizationDirection Direction
		{
			get { return m_Direction; }
			set
			{
				if (value != m_Direction)
				{
					m_Direction = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Toggles through the Direction setter, so the dirty check runs.
		/// </summary>
		public void ChangeSynchronizationDirection()
		{
			Direction = Direction == SynchronizationDirection.From1To2 ?
				SynchronizationDirection.From2To1 : SynchronizationDirection.From1To2;
		}
		#endregion

		#region User Note

		private string m_UserNote = String.Empty;

		public string UserNote
		{
			get { return m_UserNote; }
			set
			{
				if (value != m_UserNote)
				{
					m_UserNote = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region FilterName

		private string m_FilterName;

		/// <summary>
		/// FilterName is not part of Equals, so a change to the name alone does not make the
		/// project dirty.
		/// </summary>
		public string FilterName
		{
			get { return m_FilterName; }
			set
			{
				if (m_FilterName != value)
				{
					m_FilterName = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region Properties
		public LiveDatabaseSource Source1AsLiveDB
		{
			get { return m_DataSource1 as LiveDatabaseSource; }
		}

		public LiveDatabaseSource Source2AsLiveDB
		{
			get { return m_DataSource2 as LiveDatabaseSource; }
		}

		/// <summary>
		/// Messages collected while loading, such as a newer file version or an unknown option.
		/// </summary>
		private readonly List<string> m_ProblemsLoadingProject = new List<string>();
		public IEnumerable<string> ProblemsLoadingProject { get { return m_ProblemsLoadingProject; } }

		#endregion

		#region Synchronize list

		private SelectedSyncObjects m_SelectedSyncObjects;

		/// <summary>
		/// The setter does not set the Project back-reference on the new value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SelectedSyncObjects SelectedSyncObjects
		{
			get { return m_SelectedSyncObjects; }
			set
			{
				m_SelectedSyncObjects = value;
				SetDirty();
			}
		}
		#endregion

		#region DCGroupingStyle

		private DataCompareGroupingStyle m_DCGroupingStyle = DataCompareGroupingStyle.Comparison;

		public DataCompareGroupingStyle DCGroupingStyle
		{
			get { return m_DCGroupingStyle; }
			set
			{
				if (value != m_DCGroupingStyle)
				{
					m_DCGroupingStyle = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region Sql/Mapping options

		private EngineDataCompareOptions m_DCOptions = new EngineDataCompareOptions();

		/// <summary>
		/// A null value is ignored, and a value whose three option sets match the current ones is
		/// dropped, keeping the current instance. Otherwise the OptionChanged subscription moves to
		/// the new object before SetDirty runs.
		/// </summary>
		public EngineDataCompareOptions DCOptions
		{
			get
			{
				return m_DCOptions;
			}
			set
			{
				if (value == null)
					return;

				// Try to decide if we really changed something
                if (value.ComparisonOptions != m_DCOptions.ComparisonOptions ||
                    value.MappingOptions != m_DCOptions.MappingOptions ||
                    value.SqlOptions != m_DCOptions.SqlOptions)
                {
					if (m_DCOptions != null)
						m_DCOptions.OptionChanged -= m_DCOptionsChanged;
					m_DCOptions = value;
					if (m_DCOptions != null)
						m_DCOptions.OptionChanged += m_DCOptionsChanged;
					SetDirty();
				}
			}
		}

		#endregion

		#region Select Table Actions (includes options and schema mapping)


		/// <summary>
		/// The setter replaces the list only when DifferentSelectTableActions reports a change; a
		/// null value is never stored, because that helper returns false when its second argument
		/// is null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<SelectTableEvent> SelectTableActions
		{

			get { return m_SelectTableActions; }
			set
			{
				if (DifferentSelectTableActions(m_SelectTableActions, value))
				{
					m_SelectTableActions = value;
					SetDirty();
				}
			}
		}
		private List<SelectTableEvent> m_SelectTableActions = new List<SelectTableEvent>();

		/// <summary>
		/// Compares item by item in order, so [A, B] and [B, A] differ. Nulls are treated unevenly:
		/// a null first list counts as different, a null second list as equal.
		/// </summary>
		private static bool DifferentSelectTableActions(IList<SelectTableEvent> ownerMappingItems1, IList<SelectTableEvent> ownerMappingItems2)
		{
			if (ownerMappingItems1 == null)
				return true;

			if (ownerMappingItems2 == null)
				return false;

			if (ownerMappingItems1.Count != ownerMappingItems2.Count)
				return true;

			for (int index = 0; index < ownerMappingItems1.Count; index++)
			{
				SelectTableEvent item1 = ownerMappingItems1[index];
				SelectTableEvent item2 = ownerMappingItems2[index];

				if (!item1.Equals(item2))
					return true;
			}

			return false;
		}

		#endregion

		#region Session settings

		private SessionSettings m_SessionSettings = SessionSettings.Default;

		public SessionSettings SessionSettings
		{
			get { return m_SessionSettings; }
			set
			{
				if (m_SessionSettings != value)
				{
					m_SessionSettings = value;
					SetDirty();
				}
			}
		}
		#endregion

		#region Original project

		public Project OriginalProject
		{
			set { m_OriginalProject = value; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Delegates to DataCompareUserActions.AddAction with the list and DCOptions, and its
		/// result becomes Dirty outright, so a false result also clears an earlier dirty state. The
		/// event is raised only on a change from clean to dirty.
		/// </summary>
		public void AddAction(SelectTableEvent e)
		{
			bool oldDirty = Dirty;
			Dirty = DataCompareUserActions.AddAction(m_SelectTableActions, DCOptions, e);
			if (!oldDirty && Dirty)
			{
				if (ProjectDirtyStateChanged != null)
					ProjectDirtyStateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Marks the project dirty if anything was removed, without comparing to the snapshot or
		/// raising the event.
		/// </summary>
		public void ClearActions()
		{
			Dirty |= m_SelectTableActions.Count > 0;
			m_SelectTableActions.Clear();
		}

		#endregion
		#region Cloning

		/// <summary>
		/// Builds a new Project through its public constructor and setters, then copies the
		/// remaining fields directly. The setters run SetDirty against the clone's blank snapshot,
		/// so Dirty and m_OriginalProject are set last from the source, copying its snapshot
		/// recursively.
		/// </summary>
		public static Project DoClone(Project project)
		{
			Project clone =
				new Project
				{
					DataSource1 = project.DataSource1.Clone(),
					DataSource2 = project.DataSource2.Clone(),
					FileName = project.FileName,
					ComparisonOptions = project.ComparisonOptions,
					LastModified = project.LastModified,
					LastCompared = project.LastCompared,
					Direction = project.Direction,
					Filter = project.Filter.Clone(),
					SelectedSyncObjects = project.SelectedSyncObjects.Clone(),
					SCDeploymentOptions = project.SCDeploymentOptions.Clone()
				};

			// Back-references are pointed at the clone, not at the source project.
			clone.SelectedSyncObjects.Project = clone;
			clone.m_SCDeploymentOptions.Project = clone;

			clone.UserNote = project.UserNote;
			clone.FilterName = project.FilterName;

			clone.IsNewProject = project.IsNewProject;

			clone.m_DCGroupingStyle = project.m_DCGroupingStyle;
			// The DCOptions setter keeps the clone's default instance when the values already
			// match, so either way the clone ends up with equal option values.
			clone.DCOptions = project.DCOptions.Clone();
			clone.DCOptions.OptionChanged += clone.m_DCOptionsChanged;
			clone.m_SelectTableActions = CreateCopyOfSelectTableActions(project.m_SelectTableActions);

			clone.m_SCGroupingStyle = project.m_SCGroupingStyle;

			clone.m_SessionSettings = project.m_SessionSettings;

			clone.IsSsmsIntegrationPackGeneratedProject = project.IsSsmsIntegrationPackGeneratedProject;

			clone.m_OriginalProject = project.m_OriginalProject == null ? null : DoClone(project.m_OriginalProject);
			clone.Dirty = project.Dirty;
			return clone;
		}

		/// <summary>
		/// A null list makes the List constructor throw ArgumentNullException.
		/// </summary>
		public static List<SelectTableEvent> CreateCopyOfSelectTableActions(List<SelectTableEvent> list)
		{
			// SelectTableEvents are immutable objects, so we can just
			// copy the items to get a 'deep' copy
			return new List<SelectTableEvent>(list);
		}

		#endregion

		#region Equals

		/// <summary>
		/// Serves as a hash function for a particular type. 
		/// </summary>
		/// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
		/// <filterpriority>2</filterpriority>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// A narrower test than Equals, covering only the two sources, the case-sensitive object
		/// definition flag, data mapping options and direction; filters, notes, grouping and the
		/// other options are ignored.
		/// </summary>
		public bool MappingEquals(object obj)
		{
			if (!(obj is Project))
				return false;

			Project otherProject = (Project)obj;
			if (m_DataSource1.IsDifferentSource(otherProject.m_DataSource1))
				return false;
			if (m_DataSource2.IsDifferentSource(otherProject.m_DataSource2))
				return false;

			if (m_SCOptions.AreAllEnabled(Options.CaseSensitiveObjectDefinition) != otherProject.m_SCOptions.AreAllEnabled(Options.CaseSensitiveObjectDefinition))
				return false;
			if (m_DCOptions.MappingOptions != otherProject.m_DCOptions.MappingOptions)
				return false;
			if (m_Direction != otherProject.m_Direction)
				return false;

			return true;
		}

		/// <summary>
		/// Defines what SetDirty counts as a change. FileName, LastCompared, LastModified,
		/// InRecycleBin, FilterName and IsNewProject are not compared, so editing them alone never
		/// makes a project dirty.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is Project))
				return false;

			Project otherProject = (Project)obj;
			if (m_DataSource1.IsDifferentSource(otherProject.m_DataSource1))
				return false;
			if (m_DataSource2.IsDifferentSource(otherProject.m_DataSource2))
				return false;
			if (m_SCOptions != otherProject.m_SCOptions)
				return false;
			if (m_DCOptions.ComparisonOptions != otherProject.m_DCOptions.ComparisonOptions ||
				m_DCOptions.MappingOptions != otherProject.m_DCOptions.MappingOptions ||
				m_DCOptions.SqlOptions != otherProject.m_DCOptions.SqlOptions ||
				m_SessionSettings != otherProject.m_SessionSettings)
				return false;
			if (m_Direction != otherProject.m_Direction)
				return false;
			if (!Filter.Equals(otherProject.Filter))
				return false;
			if (m_UserNote != otherProject.m_UserNote)
				return false;
			if (m_SCGroupingStyle != otherProject.m_SCGroupingStyle)
				return false;
			if (m_DCGroupingStyle != otherProject.m_DCGroupingStyle)
				return false;
			// Selected objects are compared with LightweightEquals instead of Equals.
			if (!m_SelectedSyncObjects.LightweightEquals(otherProject.m_SelectedSyncObjects))
				return false;

			if (!m_SCDeploymentOptions.Equals(otherProject.SCDeploymentOptions))
				return false;

			return !DifferentSelectTableActions(m_SelectTableActions, otherProject.m_SelectTableActions);
		}

		#endregion
	}
}

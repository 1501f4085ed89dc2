/*
 * Represents a database held as a folder of scripts. It tracks the folder path, a database name
 * derived from the path, a server name, script information loaded from the folder, and error
 * flags. Setting Path normalizes it and takes the database name from the last path segment.
 * RefreshFromPath then loads the folder's information and stores the errors it reports.
 * Deserialization restores the path, reloads from disk, and then overwrites the names with the
 * stored ones. Folder locations are resolved from their XML strings only when FixUpFolderLocations
 * is called.
 */
using System;
using System.IO;
using ZalriLio.Shared.SQL;
using ZalriLio.Shared.Utils.IO.Serialization;
using ZalriLio.SQLCompare.Engine.Migrations;
using ZalriLio.SQLCompare.Engine.Registration.ReadFromFolder;
using ZalriLio.SOCCompareInterface;

namespace ZalriLio.SQLCompare.Engine.ReadFromFolder
{
    /// <summary>
    /// A data source object that represents a database created by the SQL Scripts Tool.
    /// </summary>
    [Serializable]
    public sealed class FolderDataSource : DataSource, IVersionedDatasource
    {
        private string m_PathToFolder;
        /// <summary>
        /// The Path and DatabaseInformation setters add flags with |=, while RefreshFromPath
        /// replaces the whole value.
        /// </summary>
        private FolderInformationErrors m_Errors;
        private string m_DatabaseName;

        public VersionType VersionType {
            get { 
                // Any non-empty SpecificVersion means a specific version; null or "" means the
                // latest.
                if (!String.IsNullOrEmpty(SpecificVersion)) {
                    return VersionType.SpecificVersion;
                }

                return VersionType.LatestVersion;
            }
            // The assigned value is discarded, so VersionType always follows SpecificVersion.
            set { }
        }

        public string SpecificVersion { get; set; }
        public ISOCCompareLocation ScriptFolderLocation { get; set; }
        public ISOCCompareLocation MigrationsFolderLocation { get; set; }

        /// <summary>
        /// These XML strings become locations only through FixUpFolderLocations.
        /// </summary>
        public string MigrationsFolderLocationXml { get; set; }
        public string ScriptFolderLocationXml { get; set; }

        /// <summary>
        /// Because of this default, IsValid's server-name check passes unless ServerName is
        /// cleared.
        /// </summary>
        private string m_ServerName = "Scripts";
        private ScriptDatabaseInformation m_Information = new ScriptDatabaseInformation();

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderDataSource"/> class.
        /// </summary>
        public FolderDataSource()
        {
            m_PathToFolder = "";
            m_DatabaseName = null;
        }

        /// <summary>
        /// Creates a new <see cref="FolderDataSource"/>.
        /// </summary>
        /// <param name="information">The information.</param>
        public FolderDataSource(ScriptDatabaseInformation information) : this()
        {
            // Goes through the DatabaseInformation setter, which clones the value and resets the
            // error flags.
            DatabaseInformation = information;
        }

        public void FixUpFolderLocations(ISOCCompareLocationProvider locationProvider)
        {
            ISOCCompareLocation location;

            // Each location is replaced only when its XML is non-empty and the provider resolves
            // it; otherwise the current location is kept.
            if (!string.IsNullOrEmpty(MigrationsFolderLocationXml) &&
                locationProvider.TryGetSOCCompareLocation(MigrationsFolderLocationXml, out location))
            {
                MigrationsFolderLocation = location;
            }

            if (!string.IsNullOrEmpty(ScriptFolderLocationXml) &&
                locationProvider.TryGetSOCCompareLocation(ScriptFolderLocationXml, out location))
            {
                ScriptFolderLocation = location;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderDataSource"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public FolderDataSource(string folder)
        {
            // Path must be set first because RefreshFromPath loads from Path.
            Path = folder;
            RefreshFromPath();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderDataSource"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="information">The information.</param>
        public FolderDataSource(string folder, ScriptDatabaseInformation information) : this(folder)
        {
            if(information != null)
            {
                // The supplied information replaces whatever the refresh loaded from disk, and the
                // refresh's errors are cleared.
                DatabaseInformation = information;
                m_Errors = FolderInformationErrors.None;
            }
        }

        /// <summary>
        /// Gets or sets path to the folder with scripts.
        /// </summary>
        public string Path
        {
            get { return m_PathToFolder; }
            set
            {
                // An unchanged value returns early, so the error flags are not raised again.
                if (value == m_PathToFolder)
                {
                    return;
                }

                // Null or "" clears the path and nulls the database name, which makes IsValid
                // false; existing error flags are left as they are.
                if (String.IsNullOrEmpty(value))
                {
                    m_PathToFolder = "";
                    m_DatabaseName = null;
                    return;
                }

                // Flag for error state only if we received something to check
                m_Errors |= FolderInformationErrors.InvalidPath;

                // Set the value first.
                m_PathToFolder = value;

                // If path resolution throws below, this placeholder stays and the path keeps the
                // raw value; InvalidPath stays set even when resolution succeeds.
                m_DatabaseName = "Invalid path";

                try
                {
                    // For example, "C:\db\Sales" gives the database name "Sales", while
                    // "C:\db\Sales\" gives "" because of the trailing separator, which then fails
                    // IsValid. Interning makes equal paths share one string.
                    m_PathToFolder = String.Intern(System.IO.Path.GetFullPath(value));
                    m_DatabaseName = String.Intern(System.IO.Path.GetFileName(m_PathToFolder));
                }
                catch (ArgumentException)
                {
                }
                catch (PathTooLongException)
                {
                }
                catch (NotSupportedException)
                {
                }
            }
        }

        public ScriptDatabaseInformation DatabaseInformation
        {
            get { return m_Information; }
            set
            {
                if(value != null)
                {
                    // The value is cloned, so later changes to the caller's object do not reach
                    // this source.
                    m_Information = value.Clone();
                    m_Errors = FolderInformationErrors.None; 
                }
                else
                {
                    m_Information = new ScriptDatabaseInformation();
                    // Null is replaced by empty information, so the getter never returns null.
                    m_Errors |= FolderInformationErrors.DatabaseInformationIsNull; 
                }
            }
        }

        public override bool IsDifferentSource(IDataSource newDataSource)
        {
            FolderDataSource folderDataSource = newDataSource as FolderDataSource;
            if (folderDataSource == null)
            {
                return true;
            }

            // Only the path matters here, compared with ordinal case-sensitive equality; the names
            // and information are ignored.
            return (folderDataSource.m_PathToFolder.Equals(m_PathToFolder) == false);
        }

        public override IDataSource Clone()
        {
            // The constructor reloads from disk, then the information, names and errors are
            // overwritten with this instance's values. The copy therefore matches this one
            // whatever is currently on disk.
            return new FolderDataSource(m_PathToFolder, m_Information.Clone())
                       {
                           m_DatabaseName = m_DatabaseName,
                           m_ServerName = m_ServerName,
                           m_Errors = m_Errors,
                           ScriptFolderLocation = ScriptFolderLocation,
                           MigrationsFolderLocation = MigrationsFolderLocation,
                           SpecificVersion = SpecificVersion
                       };
        }

        public override bool IsValid
        {
            get
            {
                // Error flags are not checked; only non-empty path, database name and server name
                // count.
                return (m_PathToFolder != null &&
                        m_PathToFolder.Length > 0 &&
                        m_DatabaseName != null &&
                        m_DatabaseName.Length > 0 &&
                        m_ServerName != null &&
                        m_ServerName.Length > 0);
            }
        }

        public override bool Deserialize(int versionId, ISerializeFormatter formatter)
        {
            switch (versionId)
            {
                // Versions 1 and 2 read the same fields; any other version returns false without
                // reading.
                case 1:
                    DeserializeCommon(formatter);
                    return true;

                case 2:
                    DeserializeCommon(formatter);
                    return true;

                default:
                    return false;
            }
        }

        private void DeserializeCommon(ISerializeFormatter formatter)
        {
            // The order matters: the Path setter overwrites DatabaseName, so the stored names must
            // be applied after it and after the reload.
            Path = formatter.ReadString("Path");
            RefreshFromPath();
            DatabaseName = formatter.ReadString("DatabaseName");
            ServerName = formatter.ReadString("ServerName");
        }

        public override void Serialize(ISerializeFormatter formatter)
        {
            // Only the path and names are written; information and errors are rebuilt from the
            // folder when read back.
            formatter.Write("Path", Path);
            formatter.Write("DatabaseName", DatabaseName);
            formatter.Write("ServerName", ServerName);
        }

        public override string ServerName
        {
            get { return m_ServerName; }
            set { m_ServerName = value; }
        }

        public override string DatabaseName
        {
            get { return m_DatabaseName; }
            set { m_DatabaseName = value; }
        }

        public override bool IsWriteable
        {
            get { return true; }
        }

        public override int Version
        {
            get
            {
                // Version 2 is reported once the information has a server version number;
                // Deserialize handles both versions the same way.
                if (DatabaseInformation.ServerVersionNumber == null)
                {
                    return 1;
                }
                return 2;
            }
        }

        /// <summary>
        /// Gets or sets the folder information errors.
        /// </summary>
        /// <remarks>Not serialized.</remarks>
        public FolderInformationErrors Errors
        {
            get { return m_Errors; }
            set { m_Errors = value; }
        }

        public void RefreshFromPath()
        {
            // Replaces all earlier flags, including those set by the Path setter, with the result
            // of loading.
            m_Errors = RefreshDatabaseInformation();
        }

        private FolderInformationErrors RefreshDatabaseInformation()
        {
            FolderInformationErrors errors;
            ScriptDatabaseInformation information;

            // The information is kept only when loading succeeds without ServerVersionMissing;
            // otherwise the previous information stays. The errors are still returned in both
            // cases.
            if (FolderUtils.TryLoadScriptDatabaseInfomation(Path, out information, out errors) &&
                ((errors & FolderInformationErrors.ServerVersionMissing) == 0))
            {
                DatabaseInformation = information;
            }

            return errors;
        }
    }
}

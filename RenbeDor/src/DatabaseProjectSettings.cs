/*
 * Holds the settings of one database project and turns its stored string lists into parsed
 * references, folder paths and display strings on demand. The object, sync, data and
 * migration-order lists are kept as plain strings. The Ref and Regex properties rebuild parsed
 * objects from those strings on every read. The Set methods take one of those parsed copies,
 * change it from the user's pending-change selection, and write it back as strings. Path getters
 * resolve each configured subfolder name against a project folder the caller passes in. Boolean
 * properties combine several flags into single baseline, import and TeamCity decisions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenbeDor.PendingChanges;
using RenbeDor.Entities;
using RenbeDor.Features;
using RenbeDor.Comparison.Facade;
using DefaultSqlCompareOptions = RenbeDor.Comparison.Facade.DefaultSqlCompareOptions;
using System.Linq;
using Microsoft.Build.Framework;

namespace RenbeDor
{
    /// <summary>
    /// Binary serialization stores the instance fields, including the string lists. The computed
    /// Ref, Regex and String properties keep no state of their own and are rebuilt from those
    /// fields after deserialization.
    /// </summary>
    [Serializable()]
    public class DatabaseProjectSettings
    {
        /// <summary>
        /// Default migration log schema, table and view names; the matching instance fields start
        /// from these values and can be overwritten per project.
        /// </summary>
        public const string DEFAULT_MIGRATIONLOG_TABLENAME = "__MigrationLog";
        public const string DEFAULT_MIGRATIONLOG_VIEWNAME = "__MigrationLogCurrent";
        public const string DEFAULT_MIGRATIONLOG_SCHEMANAME = "dbo";
        /// <summary>
        /// A static logger shared by all instances; the static parse helpers and the Set methods
        /// report unparseable list entries and skipped object names through it.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DatabaseProject));

        /// <summary>
        /// Does nothing itself; every setting takes its default from its field initializer.
        /// </summary>
        public DatabaseProjectSettings()
        {
        }

        /// <summary>
        /// true if user has asked (in project settings) to baseline the migrations
        /// </summary>
        public bool HasUserAskedForBaseline
        {
            get
            {
                // Example: with semver off, BaselineAllMigrations false and
                // BaselineUpToMigrationId null or "", the result is false. Setting either of those
                // two makes it true. With semver on, only SemverInitialBaseline decides.
                if (DeployOnceUseSemver || (!BaselineAllMigrations && (BaselineUpToMigrationId ?? "").Length == 0))
                {
                    // In semver mode the baseline-all and up-to-id settings are ignored entirely,
                    // even when they are set.
                    if (DeployOnceUseSemver)
                        return SemverInitialBaseline;
                    else
                        return false;
                }
                // Reached only with semver off and either BaselineAllMigrations set or a non-empty
                // BaselineUpToMigrationId.
                return true;
            }
        }

        /// <summary>
        /// true if this is the first time importing the manual (deploy changes) folders
        /// </summary>
        public bool IsInitialDeployChangesImportPending
        {
            get
            {
                // True only while deploy-changes handling is on and the initial-import flag is
                // still false. Once DeployChangesInitialImportDone is set, this stays false
                // whatever the other flag says.
                return DeployChangesForProgrammableObjects && !DeployChangesInitialImportDone;
            }
        }

        /// <summary>
        /// Deploy-changes switches; DeployChangesInitialImportDone is the other half of
        /// IsInitialDeployChangesImportPending.
        /// </summary>
        public bool DeployChangesForProgrammableObjects;
        public bool DeployChangesInitialImportDone;
        public bool DeployChangesImportSchemaFolders;

        /// <summary>
        /// Data-sync switches that default to false. The three declared further down default to
        /// true.
        /// </summary>
        public bool SyncDataOptionDropKeysIndexesAndConstraints;
        public bool SyncDataOptionDisableForeignKeys;
        public bool SyncDataOptionIncludeTimestampColumns;
        public bool SyncDataOptionTrimTrailingSpaces;
        public bool SyncDataOptionDisableDmlTriggers;
        public bool SyncDataOptionDontIncludeCommentsInScript;
        public bool SyncDataOptionReseedIdentityColumns;
        public bool SyncDataOptionSkipIntegrityChecksForForeignKeys;
        public bool SyncDataOptionTransportClrDataTypesAsBinary;
        public bool SyncDataOptionCompressTemporaryFiles;
        public bool SyncDataOptionTreatEmptyStringAsNull;
        public bool SyncDataOptionUseChecksumComparison;
        public bool SyncDataOptionUseMaxPrecisionForFloatComparison;
        
        /// <summary>
        /// The object types for the deploy-changes import, kept as plain strings and never parsed
        /// in this class.
        /// </summary>
        public List<string> DeployChangesImportObjectTypes = new List<string>();
        /// <summary>
        /// Unlike the data-sync flags above, these three start as true, so an unset value means the
        /// behaviour is on.
        /// </summary>
        public bool SyncDataOptionCaseSensitiveObjectDefinition = true;
        public bool SyncDataOptionForceBinaryCollation = true;
        public bool SyncDataOptionDisableDdlTriggers = true;

        /// <summary>
        /// Build and shadow-database switches; three of them default to true.
        /// </summary>
        public bool AlwaysUseDefaultConnectionForShadowDatabase;
        public bool BuildOptionBackupShadowDatabase = true;
        public bool BuildOptionSkipLocalSqlBackup = true;
        public bool BuildOptionSkipShadowDeployVS = true;

        public bool BuildOptionLogDeploymentScriptsWithHighPriority;
        public bool BuildOptionSkipThreePartNameCheck;
        public bool SuppressTeamCityMessages;

        /// <summary>
        /// An empty value makes BuildTeamCityMessage return false.
        /// </summary>
        public string TEAMCITY_VERSION = string.Empty;
        public string VisualStudioVersion = "10.0";
        /// <summary>
        /// These start from the DEFAULT_MIGRATIONLOG constants above.
        /// </summary>
        public string MigrationLogSchemaName = DEFAULT_MIGRATIONLOG_SCHEMANAME;
        public string MigrationLogTableName = DEFAULT_MIGRATIONLOG_TABLENAME;
        public string MigrationLogViewName = DEFAULT_MIGRATIONLOG_VIEWNAME;

        public bool DBDeployOnBuild;
        public bool DBDeployOnNewDatabaseBuild;
        public bool DBReSyncOnBuild;
        public bool BuildingInsideVisualStudio;

        public bool SyncToOfflineSchemaModel;
        /// <summary>
        /// Defaults to true, while the SyncToOfflineSchemaModel flag above defaults to false.
        /// </summary>
        public bool SyncToOfflineSchemaModelBySchema = true;
        public List<string> SyncToOfflineSchemaModelObjectTypes = new List<string>();

        /// <summary>
        /// The stored form of the sync exclusion list. SetExcludedObjectsFromUserSelection rewrites
        /// it, and the Ref and String properties read it.
        /// </summary>
        public List<string> ExcludeObjectsFromSync = new List<string>();
        /// <summary>
        /// Parses the strings anew on each read, so changes to the returned list are lost unless
        /// written back to ExcludeObjectsFromSync.
        /// </summary>
        internal List<DatabaseObjectRef> ExcludedObjectsFromSyncRef
        {
            get
            {
                return _getObjectListRef(this.ExcludeObjectsFromSync);
            }
        }

        public List<string> ExcludeObjectsFromImport = new List<string>();
        /// <summary>
        /// Builds a new regex item list from the stored strings on every read; the provider decides
        /// how each string is read.
        /// </summary>
        internal List<DatabaseObjectRegexItem> ExcludedObjectsFromImportRegex
        {
            get
            {
                return ExcludedDatabaseObjectRegexProvider.GetRegexObjectListFromStringList(this.ExcludeObjectsFromImport);
            }
        }

        /// <summary>
        /// The stored data-inclusion list, read by GetTableDataIncludedForItem and rewritten by
        /// SetIncludedDataFromUserSelection.
        /// </summary>
        public List<string> IncludeObjectsInDataSync = new List<string>();

        /// <summary>
        /// A new parsed copy on each read; entries that fail to parse are logged and left out.
        /// </summary>
        internal List<DatabaseObjectRef> IncludeObjectsInDataSyncRef
        {
            get
            {
                return _getObjectListRef(this.IncludeObjectsInDataSync);
            }
        }

        public List<string> ExcludeColumnsFromDataSync = new List<string>();
        /// <summary>
        /// Parsed on each read like the other Ref properties; the returned list is not linked to
        /// the strings.
        /// </summary>
        internal List<DatabaseObjectRef> ExcludeColumnsFromDataSyncRef
        {
            get
            {
                return _getObjectListRef(this.ExcludeColumnsFromDataSync);
            }
        }

        /// <summary>
        /// SetMigrationOrderFromIdList replaces this list as a whole; the Ref property below parses
        /// it back into MigrationRef objects.
        /// </summary>
        public List<string> DeployChangesExecutionOrder = new List<string>();
        public List<MigrationRef> DeployChangesExecutionOrderRef
        {
            get
            {
                return _getMigrationListRef(this.DeployChangesExecutionOrder);
            }
        }

        /// <summary>
        /// Each entry is combined with the project folder by GetAdditionalScriptsSubFolders.
        /// </summary>
        public List<string> AdditionalScriptFolders = new List<string>();

        /// <summary>
        /// HasUserAskedForBaseline treats null the same as an empty string here.
        /// </summary>
        public string BaselineUpToMigrationId = string.Empty;
        public List<string> BaselineExcludedMigrations = new List<string>();
        public bool BaselineAllMigrations;
        public bool BaselineAllDeployChangesMigrations;
        public bool SkipBaselineCheck;

        public bool DriftOptionDropMissingObjects;
        public bool DriftOptionBlockDataLoss = true;
        public bool OctoOptionDeployToLocalInstance;
        public bool GenerateOctopusNuPkg;
        public bool GenerateSqlPackage;

        /// <summary>
        /// MSBuild task items passed in from the build.
        /// </summary>
        public IList<ITaskItem> SqlCmdVariable = new List<ITaskItem>();
        public IList<ITaskItem> None = new List<ITaskItem>();

        /// <summary>
        /// Folder names relative to the project folder; each matching Get method combines one of
        /// them with the folder it is given.
        /// </summary>
        public string DeployOnceSubFolder = "Migrations";
        public string PreDeploymentSubFolder = "Pre-Deployment";
        public string PostDeploymentSubFolder = "Post-Deployment";
        public string DeployChangesSubFolder = "Programmable Objects";
        public string DeployChangesUnsupportedSubFolder = "Unsupported";
        public string SchemaModelSubFolder = "Schema-Model";

        /// <summary>
        /// Left empty, GetIntermediateOutputPath resolves to the project folder itself.
        /// </summary>
        public string IntermediateOutputPath = string.Empty;

        public string DatabasePackageVersion = string.Empty;
        public string RenbeDorToolsVersion = "1.0";

        public string MSBuildProjectFullPath = string.Empty;

        /// <summary>
        /// sql options - sync "Offline Schema"
        /// </summary>
        public bool SyncOptionIgnoreExtendedProperties = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreExtendedProperties);
        /// <summary>
        /// Each default comes from DefaultSqlCompareOptions for the named ComparisonOptions flag,
        /// so the defaults are kept in one place outside this class.
        /// </summary>
        public bool SyncOptionIgnoreCommentsInBodies = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreComments);
        public bool SyncOptionIgnoreAnsiOptions = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreQuotedIdentifiersAndAnsiNullSettings);
        public bool SyncOptionIgnoreCollations = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreCollations);
        public bool SyncOptionIgnoreColumnsOrder = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.ForceColumnOrder);
        public bool SyncOptionIgnoreWhiteSpace = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreWhiteSpace);
        public bool SyncOptionIgnoreSynonymDatabaseAndServerName = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreDatabaseAndServerName);
        public bool SyncOptionIgnoretSQLt = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreTSqlT);
        public bool SyncOptionIgnoreDmlTriggers = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreTriggers);
        public bool SyncOptionIgnoreInsteadOfTriggers = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreInsteadOfTriggers);
        public bool SyncOptionIgnoreBindings = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreBindings);
        public bool SyncOptionIgnoreQueueEventNotifications = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreQueueEventNotifications);
        public bool SyncOptionIgnoreSquareBrackets = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreSquareBrackets);
        public bool SyncOptionIgnoreWithElementOrder = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreWithElementOrder);
        public bool SyncOptionIgnoreWithEncryption = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreWithEncryption);
        public bool SyncOptionIgnoreDataspaces = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreFileGroups);
        public bool SyncOptionIgnoreConstraintNotForReplicationAttribute = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreNotForReplication);
        public bool SyncOptionIgnoreReplicationTriggers = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreReplicationTriggers);
        public bool SyncOptionIgnoreFillFactor = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreFillFactor);
        public bool SyncOptionIgnoreIndexLockAttributes = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreIndexLockProperties);
        public bool SyncOptionIgnoreStatistics = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreStatistics);
        public bool SyncOptionIgnoreSchemaObjectAuthorization = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreSchemaObjectAuthorization);
        public bool SyncOptionIgnoreStatisticsNorecompute = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreStatisticsNorecompute);
        public bool SyncOptionConsiderNextFilegroupInPartitionSchemes = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.ConsiderNextFilegroupInPartitionSchemes);
        public bool SyncOptionIgnorePermissions = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnorePermissions);
        public bool SyncOptionIgnoreConstraintWithNoCheckAttribute = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreWithNocheck);
        public bool SyncOptionIgnoreNocheckAndWithNocheckAttributes = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreNocheckAndWithNocheck);
        public bool SyncOptionIgnoreIndexes = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreIndexes);
        public bool SyncOptionIgnoreIdentitySeedAndIncrement = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreIdentitySeedAndIncrement);
        public bool SyncOptionIgnoreDataCompression = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreDataCompression);
        public bool SyncOptionIgnoreFullTextIndexing = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreFullTextIndexing);
        public bool SyncOptionIgnoreUserProperties = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreUserProperties);
        public bool SyncOptionIgnoreUsersPermissionsAndRoleMemberships = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IgnoreUsers);
        public bool SyncOptionAddWithEncryption = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.AddWithEncryption);
        public bool SyncOptionDecryptEncryptedObjects = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.DecryptPost2KEncryptedObjects);
        public bool SyncOptionUseCompatibilityLevel = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.UseCompatibilityLevel);
        public bool SyncOptionIncludeDependentObjects = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.IncludeDependencies);
        public bool SyncOptionIncludeExistenceChecks = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.ObjectExistenceChecks);
        public bool SyncOptionUseDropCreateInsteadOfAlter = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.DropAndCreateInsteadOfAlter);
        public bool SyncOptionDisableDdlTriggers = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.DisableAndReenableDdlTriggers);

        /// <summary>
        /// sql options - comparison
        /// </summary>
        public bool SyncOptionCaseSensitiveObjectDefinition = DefaultSqlCompareOptions.DefaultFor(ComparisonOptions.CaseSensitiveObjectDefinition);

        /// <summary>
        /// True only when TEAMCITY_VERSION is non-empty and SuppressTeamCityMessages is false; the
        /// suppress flag wins when both are set.
        /// </summary>
        public bool BuildTeamCityMessage()
        {
            if (String.IsNullOrEmpty(this.TEAMCITY_VERSION))
            {
                return false;
            }
            if (this.SuppressTeamCityMessages)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These String properties format a list for display through _getObjectListString and do
        /// not parse it.
        /// </summary>
        public string ExcludedObjectsFromSyncString
        {
            get
            {
                return _getObjectListString(this.ExcludeObjectsFromSync);
            }
        }

        public string IncludeObjectsInDataSyncString
        {
            get
            {
                return _getObjectListString(this.IncludeObjectsInDataSync);
            }
        }

        public string ExcludeColumnsFromDataSyncString
        {
            get
            {
                return _getObjectListString(this.ExcludeColumnsFromDataSync);
            }
        }

        public string DeployChangesExecutionOrderString
        {
            get
            {
                return _getObjectListString(this.DeployChangesExecutionOrder);
            }
        }

        public string AdditionalScriptFoldersString
        {
            get
            {
                return _getObjectListString(this.AdditionalScriptFolders);
            }
        }

        /// <summary>
        /// Example: ["a","b"] gives "\r\na;\r\nb;\r\n", so each entry sits on its own line and ends
        /// with a semicolon. An empty list gives "" with no wrapping.
        /// </summary>
        private static string _getObjectListString(List<string> objectList)
        {
            var o = String.Join(";\r\n", objectList);
            // Wraps the result only when there is at least one character, so an empty list stays
            // an empty string.
            if (null != o && o.Length > 0)
            {
                o = string.Format("\r\n{0};\r\n", o);
            }
            return o;
        }

        /// <summary>
        /// Each string is parsed on its own. A bad entry is logged and skipped instead of failing
        /// the whole list, so the result can be shorter than the input.
        /// </summary>
        private static List<DatabaseObjectRef> _getObjectListRef(List<string> objectListString)
        {
            var o = new List<DatabaseObjectRef>();
            foreach (var s in objectListString)
            {
                try
                {
                    o.Add(new DatabaseObjectRef(s));
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Could not load db object reference string from project properties (String: {0})", s), ex);
                }
            }
            return o;
        }

        /// <summary>
        /// Works the same way as _getObjectListRef but builds MigrationRef objects; entries that
        /// fail to parse are logged and skipped.
        /// </summary>
        private static List<MigrationRef> _getMigrationListRef(List<string> migrationListString)
        {
            var o = new List<MigrationRef>();
            foreach (var s in migrationListString)
            {
                try
                {
                    o.Add(new MigrationRef(s));
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Could not load migration list string from project properties (String: {0})", s), ex);
                }
            }
            return o;
        }

        /// <summary>
        /// The folder is not checked or created. If DeployOnceSubFolder is a rooted path,
        /// Path.Combine returns that path and ignores the project folder.
        /// </summary>
        public DirectoryInfo GetDeployOnceSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.DeployOnceSubFolder));
        }

        public DirectoryInfo GetDeployChangesSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.DeployChangesSubFolder));
        }

        public DirectoryInfo GetDeployChangesUnsupportedSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.DeployChangesUnsupportedSubFolder));
        }

        /// <summary>
        /// The query is lazy: the list is read when the result is enumerated, so folders added
        /// after the call but before enumeration are still included.
        /// </summary>
        public IEnumerable<DirectoryInfo> GetAdditionalScriptsSubFolders(DirectoryInfo projectFolder)
        {
            return this.AdditionalScriptFolders.Select(
                o => new DirectoryInfo(Path.Combine(projectFolder.FullName, o)));
        }

        public DirectoryInfo GetSchemaModelSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.SchemaModelSubFolder));
        }

        public DirectoryInfo GetPreDeploymentSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.PreDeploymentSubFolder));
        }

        public DirectoryInfo GetPostDeploymentSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.PostDeploymentSubFolder));
        }

        /// <summary>
        /// With an empty IntermediateOutputPath, Path.Combine returns the project folder path
        /// unchanged.
        /// </summary>
        public DirectoryInfo GetIntermediateOutputPath(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, this.IntermediateOutputPath));
        }

        /// <summary>
        /// With DeployOnceUseSemver on, HasUserAskedForBaseline returns SemverInitialBaseline.
        /// </summary>
        public bool DeployOnceUseSemver;
        public bool SemverInitialBaseline;

        /// <summary>
        /// for sync purposes: get the local changes that should be included in a data deployment
        /// </summary>
        public bool GetTableDataIncludedForItem(PendingChange item)
        {
            // Parses the inclusion list on every call and compares the type string and qualified
            // name with ordinal, case-sensitive equality. The item is compared as given and is not
            // unwrapped to a structure change here.
            return IncludeObjectsInDataSyncRef
                .FirstOrDefault(x => x.SqlObjectType == item.ObjectType.ToString()
                    && x.SqlObjectQualifiedName == item.SqlQualifiedObjectName) != null;
        }

        /// <summary>
        /// set data inclusion (or exclusion) for pending changes in the UI, includes the selected items in the syncronization
        /// </summary>
        /// <param name="pendingChanges">ALL the pending changes (for table rows, using a structure object supporting multiple rows)</param>
        /// <param name="include">whether the rows should be included or dis-included</param>
        public void SetIncludedDataFromUserSelection(IEnumerable<PendingChange> pendingChanges, bool include)
        {
            // A fresh parsed copy; it is changed below and then turned back into strings at the
            // end of the method.
            var o = IncludeObjectsInDataSyncRef;

            // With include false, matching entries are only removed and nothing is added.
            if (include == false)
            {
                // remove from the list of included (i.e. optionally exclude)
                foreach (var tableInItemList in pendingChanges)
                {
                    // A data change stands for rows of a table, so the match uses the structure
                    // change of that table instead.
                    PendingChange itemToMatch = (tableInItemList is PendingDataChange)
                        ? ((PendingDataChange)tableInItemList).StructurePendingChange
                        : tableInItemList;

                    var foundObjectRef = o.FirstOrDefault(
                        x => (x.SqlObjectType == itemToMatch.ObjectType.ToString())
                            && (x.SqlObjectQualifiedName == itemToMatch.SqlQualifiedObjectName));
                    
                    // ...from the included list, if found
                    if (null != foundObjectRef)
                    {
                        // Removes only the first match, so a duplicate entry for the same object
                        // would stay in the list.
                        o.Remove(foundObjectRef);
                    }
                }
            }
            else
            {
                foreach (var itemFromList in pendingChanges)
                {
                    // data items are a wrapper around the real sql object, pending change, so we should check this one
                    PendingChange itemToMatch = (itemFromList is PendingDataChange)
                        ? ((PendingDataChange)itemFromList).StructurePendingChange
                        : itemFromList;

                    // Adding only when no entry matches keeps the list free of duplicates from
                    // this path.
                    if (o.FirstOrDefault(
                        x => (x.SqlObjectType == itemToMatch.ObjectType.ToString())
                            && (x.SqlObjectQualifiedName == itemToMatch.SqlQualifiedObjectName))
                        == null)
                    {
                        // not already added,
                        // add it
                        if (itemToMatch.SqlQualifiedObjectName.Contains(DatabaseObjectRef.SQL_OBJECT_TOKEN_SEPERATOR))
                        {
                            // An object name that contains the reserved separator is logged and
                            // not added, because its reference string could not be told apart from
                            // the separator.
                            log.Warn(string.Format(
                                "Cannot SetIncludedDataFromUserSelection for excluded pending object item '{0}' because it contains a reserved character ('{1}')",
                                itemToMatch.SqlQualifiedObjectName,
                                DatabaseObjectRef.SQL_OBJECT_TOKEN_SEPERATOR));
                        }
                        else
                        {
                            // The reference is built from the unwrapped item, so selecting several
                            // rows of one table adds one table entry.
                            o.Add(
                                new DatabaseObjectRef(
                                    itemToMatch.ObjectType,
                                    itemToMatch.SqlQualifiedObjectName));
                        }
                    }
                }
            }
            // Writes back through SqlObjectString in list order. Strings that failed to parse when
            // the copy was built are not carried over.
            this.IncludeObjectsInDataSync = o.Select(x => x.SqlObjectString).ToList();
        }

        /// <summary>
        /// for sync purposes: set the sql objects relevant for a sync from the local {pending changes} for the programmable objects
        /// </summary>
        public void SetExcludedObjectsFromUserSelection(IEnumerable<PendingChange> pendingChanges)
        {
            // get all selected changes, but remove changes with no action (which means no change at all)
            // any change with an Action is likely to be deployed and should be included
            var pendingchangesExcluded =
                         pendingChanges.Where(x => (x.Selected == true)
                        && (x.Action != ChangeAction.None));

            // The same copy, edit and write-back pattern, here on the sync exclusion list.
            var o = ExcludedObjectsFromSyncRef;

            // selected items should no longer be excluded
            foreach (var item in pendingchangesExcluded)
            {
                // Selected items with an action are taken off the exclusion list. Selected items
                // with ChangeAction.None are left as they are.
                var foundObjectRef = o.FirstOrDefault(
                    x => (x.SqlObjectType == item.ObjectType.ToString())
                        && (x.SqlObjectQualifiedName == item.SqlQualifiedObjectName));
                if (null != foundObjectRef)
                {
                    o.Remove(foundObjectRef);
                }
            }
            
            // then pendingchange items not selected by user AND not excluded by the database
            pendingchangesExcluded = pendingChanges.Where(x => (x.Selected == false)
                && x.IsSelectable);

            // Second pass: items the user left unselected but that could be selected are added to
            // the exclusions. Items that cannot be selected are never added.
            foreach (var item in pendingchangesExcluded)
            {
                // The same ordinal match on type and name as in the first pass, so an object
                // already excluded is not added twice.
                if (o.FirstOrDefault(
                    x => (x.SqlObjectType == item.ObjectType.ToString())
                        && (x.SqlObjectQualifiedName == item.SqlQualifiedObjectName))
                    == null)
                {
                    if (item.SqlQualifiedObjectName.Contains(DatabaseObjectRef.SQL_OBJECT_TOKEN_SEPERATOR))
                    {
                        log.Warn(string.Format(
                            "Cannot SetExcludedObjectsFromUserSelection for excluded pending object item '{0}' because it contains a reserved character ('{1}')",
                            item.SqlQualifiedObjectName,
                            DatabaseObjectRef.SQL_OBJECT_TOKEN_SEPERATOR));
                    }
                    else
                    {
                        // Reached only for names without the reserved separator; names with it are
                        // logged above and skipped.
                        o.Add(
                            new DatabaseObjectRef(
                                item.ObjectType,
                                item.SqlQualifiedObjectName));
                    }
                }
            }
            // Replaces the stored exclusions; strings that failed to parse when the copy was built
            // are not carried over.
            this.ExcludeObjectsFromSync = o.Select(x => x.SqlObjectString).ToList();
        }


        /// <summary>
        /// set the order for executing programmable object against the local database, from migrations IDs in order, ie. use the order for sync purposes
        /// </summary>
        public void SetMigrationOrderFromIdList(IList<MigrationRef> migrationRefsInOrder)
        {
            // Replaces the stored order completely with the refs' strings in the order given, so
            // an empty input clears the order.
            this.DeployChangesExecutionOrder = migrationRefsInOrder.Select(x => x.MigrationRefString).ToList();
        }
    }
}

/*
 * Builds the option sets handed to the schema and data comparison engines from a project's
 * settings and its target platform. For a project, CreateCompareOptionsForProject starts with
 * ConfigureSqlCompareSdk, which decides which differences are ignored, then layers
 * ConfigureSqlScriptGeneration's script output options on top, and may finally force existence
 * checks back on. ConfigureOfflineModelSync applies fixed script options to a set it is given, and
 * ConfigureDataCompare fills the three sub-option groups of a data comparison. Every option is
 * switched through a private _setOption overload, so when one option is set twice in a chain, the
 * later call wins.
 */
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Entities;

namespace RenbeDor.SqlCompare
{
    public static class CompareOptionsProvider
    {
        /// <summary>
        /// The order of steps matters: script generation sets ObjectExistenceChecks from the
        /// setting, and the pending-delete check must run after it so that its override is not
        /// overwritten.
        /// </summary>
        public static IComparisonOptions CreateCompareOptionsForProject(IDatabaseProject databaseProject)
        {
            // The project's SqlDSP is passed so that Azure targets get their extra ignore options.
            var options = ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDSP);

            // Passed by ref so that any options object stored back by the setter replaces the
            // local one before it is returned.
            ConfigureSqlScriptGeneration(ref options, databaseProject.Settings);

            // if include existence checks is turned off then turn on object existing checks to be able to generate comparison script
            if (!databaseProject.Settings.SyncOptionIncludeExistenceChecks)
            {
                // A change counts only if it is selected, comes from the sandbox, is under deploy
                // change control and deletes an object from the project. Any stops at the first
                // match, and an empty list gives false, which leaves the options as they are.
                var hasPendingDeletes = databaseProject.PendingChangesIncluded.Any(c =>
                    c.Selected
                    && c.Source == ChangeTarget.Sandbox
                    && c.IsObjectUnderDeployChangesControl
                    && c.Action == ChangeAction.DeleteFromProject);

                if(hasPendingDeletes)
                {
                    // Example: SyncOptionIncludeExistenceChecks is false and one selected sandbox
                    // delete is pending. Script generation first set ObjectExistenceChecks to
                    // false, and this call turns it back on.
                    CompareOptionsHelpers.SetOption(ref options, ComparisonOptions.ObjectExistenceChecks, true);
                }
            }

            return options;
        }

        /// <summary>
        /// Changes its parameter and returns it, so callers must use the return value. No project
        /// setting is read. Nine options are set to fixed values, replacing whatever the incoming
        /// set held for them.
        /// </summary>
        public static IComparisonOptions ConfigureOfflineModelSync(IComparisonOptions options)
        {
            // there are the default compare script generation options
            _setOption(ref options, ComparisonOptions.NoTransactions, true);
            _setOption(ref options, ComparisonOptions.NoErrorHandling, true);
            _setOption(ref options, ComparisonOptions.DoNotOutputCommentHeader, true);

            // this is not what RenbeDor deploy wants however functional and false positive sp trigger_name not found checks
            // the ddl changes we are looking for when comparing the sandbox and project are encapsulated in 
            // an sproc so sp_trigger_name tsql errors cause deploy/validate errors on projects
            _setOption(ref options, ComparisonOptions.IncludeDependencies, false); 
            
            // these script compare output options mean more robust drop-based migrations and cause less trouble inside transactions
            _setOption(ref options, ComparisonOptions.DropAndCreateInsteadOfAlter, false);
            // Existence checks stay off here even though CreateCompareOptionsForProject can switch
            // them on; this method never looks at pending changes.
            _setOption(ref options, ComparisonOptions.ObjectExistenceChecks, false);
            _setOption(ref options, ComparisonOptions.DisableAndReenableDdlTriggers, false);
            // Besides the three header options, SeparateTriggers is the only script option this
            // method turns on.
            _setOption(ref options, ComparisonOptions.SeparateTriggers, true);
            _setOption(ref options, ComparisonOptions.ThrowOnFileParseFailed, false);
            return options;
        }

        /// <summary>
        /// Starts from the engine defaults and edits the SqlOptions, MappingOptions and
        /// ComparisonOptions groups one at a time. Each group is copied into a local, changed
        /// through the sub-option overload, and assigned back. Without the write-back, the results
        /// of Add and Remove would be lost.
        /// </summary>
        public static IDataComparisonOptions ConfigureDataCompare(DatabaseProjectSettings settings)
        {
            var options = DataComparisonOptions.DefaultFor("RenbeDor DbSync");

            var sqlOptions = options.SqlOptions;
            // Always set to true, whatever the settings say. Every other SQL sub-option below
            // follows a project setting.
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.DontUseTransactions, true);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.DisableKeys, settings.SyncDataOptionDisableForeignKeys);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.DropConstraintsAndIndexes, settings.SyncDataOptionDropKeysIndexesAndConstraints);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.DisableTriggers, settings.SyncDataOptionDisableDmlTriggers);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.DdlTriggerDisable, settings.SyncDataOptionDisableDdlTriggers);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.DontOutputComments, settings.SyncDataOptionDontIncludeCommentsInScript);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.ReseedIdentity, settings.SyncDataOptionReseedIdentityColumns);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.SkipFkChecks, settings.SyncDataOptionSkipIntegrityChecksForForeignKeys);
            _setOption(ref sqlOptions, DataComparisonOptions.Sql.TransportClrBinary, settings.SyncDataOptionTransportClrDataTypesAsBinary);
            // Writes the edited group back. This must happen before the next group is read, or the
            // SQL changes are dropped.
            options.SqlOptions = sqlOptions;
            var mappingOptions = options.MappingOptions;
            _setOption(ref mappingOptions, DataComparisonOptions.Mapping.IncludeTimestamps, settings.SyncDataOptionIncludeTimestampColumns);
            // Indexed views and underscore handling are fixed to false. Only timestamps and case
            // sensitivity in this group come from settings.
            _setOption(ref mappingOptions, DataComparisonOptions.Mapping.IncludeIndexedViews, false);
            _setOption(ref mappingOptions, DataComparisonOptions.Mapping.CaseSensitiveObjectDefinition, settings.SyncDataOptionCaseSensitiveObjectDefinition);
            _setOption(ref mappingOptions, DataComparisonOptions.Mapping.IgnoreUnderscores, false);
            // Stores the edited mapping group on the options object.
            options.MappingOptions = mappingOptions;

            var comparisonOptions = options.ComparisonOptions;
            _setOption(ref comparisonOptions, DataComparisonOptions.Comparison.ForceBinaryCollation, settings.SyncDataOptionForceBinaryCollation);
            _setOption(ref comparisonOptions, DataComparisonOptions.Comparison.TrimTrailingSpaces, settings.SyncDataOptionTrimTrailingSpaces);
            _setOption(ref comparisonOptions, DataComparisonOptions.Comparison.CompressTemporaryFiles, settings.SyncDataOptionCompressTemporaryFiles);
            _setOption(ref comparisonOptions, DataComparisonOptions.Comparison.TreatEmptyStringAsNull, settings.SyncDataOptionTreatEmptyStringAsNull);
            _setOption(ref comparisonOptions, DataComparisonOptions.Comparison.UseChecksumComparison, settings.SyncDataOptionUseChecksumComparison);
            _setOption(ref comparisonOptions, DataComparisonOptions.Comparison.UseFullPrecisionForComparison, settings.SyncDataOptionUseMaxPrecisionForFloatComparison);
            // Stores the edited comparison group; the returned object now carries all three edited
            // groups.
            options.ComparisonOptions = comparisonOptions;

            return options;

        }

        /// <summary>
        /// Starts from ComparisonOptions.Default and sets each option from the matching setting.
        /// Several ignore options also OR in a platform check, so on Azure they are on even when
        /// the setting is false.
        /// </summary>
        public static IComparisonOptions ConfigureSqlCompareSdk(DatabaseProjectSettings settings, SqlDSP sqlDsp)
        {
            var options = ComparisonOptions.Default;

            // this will set the compatibilitly level
            _setOption(ref options, ComparisonOptions.IgnoreExtendedProperties, settings.SyncOptionIgnoreExtendedProperties || (sqlDsp == SqlDSP.SqlAzure || sqlDsp == SqlDSP.SqlAzureV12));
            _setOption(ref options, ComparisonOptions.IgnoreComments, settings.SyncOptionIgnoreCommentsInBodies);
            _setOption(ref options, ComparisonOptions.IgnoreQuotedIdentifiersAndAnsiNullSettings, settings.SyncOptionIgnoreAnsiOptions);
            _setOption(ref options, ComparisonOptions.IgnoreCollations, settings.SyncOptionIgnoreCollations);
            // Example: SyncOptionIgnoreColumnsOrder true gives ForceColumnOrder false, and false
            // gives true.
            _setOption(ref options, ComparisonOptions.ForceColumnOrder, !settings.SyncOptionIgnoreColumnsOrder); // this is inverted
            _setOption(ref options, ComparisonOptions.IgnoreTriggers, settings.SyncOptionIgnoreDmlTriggers);
            _setOption(ref options, ComparisonOptions.IgnoreInsteadOfTriggers, settings.SyncOptionIgnoreInsteadOfTriggers);
            _setOption(ref options, ComparisonOptions.IgnoreBindings, settings.SyncOptionIgnoreBindings);
            _setOption(ref options, ComparisonOptions.IgnoreQueueEventNotifications, settings.SyncOptionIgnoreQueueEventNotifications);
            _setOption(ref options, ComparisonOptions.IgnoreSquareBrackets, settings.SyncOptionIgnoreSquareBrackets);
            _setOption(ref options, ComparisonOptions.IgnoreWithElementOrder, settings.SyncOptionIgnoreWithElementOrder);
            _setOption(ref options, ComparisonOptions.IgnoreWithEncryption, settings.SyncOptionIgnoreWithEncryption);
            // Example: SyncOptionIgnoreDataspaces false with SqlAzureV12 still gives
            // IgnoreFileGroups true, while with Sql130 the setting alone decides.
            _setOption(ref options, ComparisonOptions.IgnoreFileGroups, settings.SyncOptionIgnoreDataspaces || sqlDsp == SqlDSP.SqlAzure || sqlDsp == SqlDSP.SqlAzureV12);
            // Unlike its neighbours, this line checks only SqlAzure, so for SqlAzureV12 the
            // setting alone decides.
            _setOption(ref options, ComparisonOptions.IgnoreNotForReplication, settings.SyncOptionIgnoreConstraintNotForReplicationAttribute || sqlDsp == SqlDSP.SqlAzure);
            // Both Azure values force fill factor to be ignored.
            _setOption(ref options, ComparisonOptions.IgnoreFillFactor, settings.SyncOptionIgnoreFillFactor || sqlDsp == SqlDSP.SqlAzure || sqlDsp == SqlDSP.SqlAzureV12 );
            _setOption(ref options, ComparisonOptions.IgnoreIndexLockProperties, settings.SyncOptionIgnoreIndexLockAttributes || sqlDsp == SqlDSP.SqlAzure || sqlDsp == SqlDSP.SqlAzureV12);
            _setOption(ref options, ComparisonOptions.IgnoreStatistics, settings.SyncOptionIgnoreStatistics);
            _setOption(ref options, ComparisonOptions.IgnoreSchemaObjectAuthorization, settings.SyncOptionIgnoreSchemaObjectAuthorization);
            _setOption(ref options, ComparisonOptions.IgnoreStatisticsNorecompute, settings.SyncOptionIgnoreStatisticsNorecompute);
            _setOption(ref options, ComparisonOptions.ConsiderNextFilegroupInPartitionSchemes, settings.SyncOptionConsiderNextFilegroupInPartitionSchemes);
            _setOption(ref options, ComparisonOptions.IgnoreIndexes, settings.SyncOptionIgnoreIndexes);
            _setOption(ref options, ComparisonOptions.IgnorePermissions, settings.SyncOptionIgnorePermissions);
            _setOption(ref options, ComparisonOptions.IgnoreWithNocheck, settings.SyncOptionIgnoreConstraintWithNoCheckAttribute);
            _setOption(ref options, ComparisonOptions.IgnoreNocheckAndWithNocheck, settings.SyncOptionIgnoreNocheckAndWithNocheckAttributes);
            _setOption(ref options, ComparisonOptions.IgnoreIdentitySeedAndIncrement, settings.SyncOptionIgnoreIdentitySeedAndIncrement);
            _setOption(ref options, ComparisonOptions.IgnoreDataCompression, settings.SyncOptionIgnoreDataCompression);
            _setOption(ref options, ComparisonOptions.IgnoreDatabaseAndServerName, settings.SyncOptionIgnoreSynonymDatabaseAndServerName);
            _setOption(ref options, ComparisonOptions.IgnoreTSqlT, settings.SyncOptionIgnoretSQLt);
            _setOption(ref options, ComparisonOptions.IgnoreUserProperties, settings.SyncOptionIgnoreUserProperties);
            _setOption(ref options, ComparisonOptions.IgnoreUsers, settings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships);
            _setOption(ref options, ComparisonOptions.AddWithEncryption, settings.SyncOptionAddWithEncryption);
            _setOption(ref options, ComparisonOptions.DecryptPost2KEncryptedObjects, settings.SyncOptionDecryptEncryptedObjects);
            _setOption(ref options, ComparisonOptions.UseCompatibilityLevel, settings.SyncOptionUseCompatibilityLevel);

            // it's better to let the T-SQL do the hard work on constraints; even on Azure
            _setOption(ref options, ComparisonOptions.IgnoreConstraintNames, false);

            // dont change this or lots of inconsitences will appear
            _setOption(ref options, ComparisonOptions.IgnoreSystemNamedConstraintNames, false);

            // just don't touch constraints/keys unless you really have to
            _setOption(ref options, ComparisonOptions.IgnoreKeys, false);

            // defaults hidden from the user, only change these options if you really know what you are doing
            _setOption(ref options, ComparisonOptions.IgnoreCertificatesAndCryptoKeys, false);
            _setOption(ref options, ComparisonOptions.IgnoreChecks, false);
            _setOption(ref options, ComparisonOptions.IgnoreIdentityProperties, false);
            _setOption(ref options, ComparisonOptions.SsdtCompatibleOptions, false);
            _setOption(ref options, ComparisonOptions.IgnoreTriggerOrder, false);
            // Like NotForReplication, only SqlAzure forces this option on; SqlAzureV12 follows the
            // setting.
            _setOption(ref options, ComparisonOptions.IgnoreFullTextIndexing, settings.SyncOptionIgnoreFullTextIndexing || sqlDsp == SqlDSP.SqlAzure);
            _setOption(ref options, ComparisonOptions.IgnoreReplicationTriggers, settings.SyncOptionIgnoreReplicationTriggers);
            // Whitespace handling and case sensitivity come from settings, unlike the fixed
            // options just above them.
            _setOption(ref options, ComparisonOptions.IgnoreWhiteSpace, settings.SyncOptionIgnoreWhiteSpace);
            _setOption(ref options, ComparisonOptions.CaseSensitiveObjectDefinition, settings.SyncOptionCaseSensitiveObjectDefinition);
            // The result covers comparison behaviour only. Script output options are added
            // separately by ConfigureSqlScriptGeneration.
            return options;
        }

        /// <summary>
        /// Takes the options by ref and returns nothing, so the caller's variable holds the result.
        /// It overwrites the three header options plus dependencies, drop-and-create, existence
        /// checks and DDL trigger handling, whatever the incoming set had.
        /// </summary>
        public static void ConfigureSqlScriptGeneration(ref IComparisonOptions options, DatabaseProjectSettings settings)
        {
            // there are the default compare script generation options
            _setOption(ref options, ComparisonOptions.NoTransactions, true);
            // Same fixed values as in ConfigureOfflineModelSync, so both paths produce scripts
            // without transactions, error handling or a comment header.
            _setOption(ref options, ComparisonOptions.NoErrorHandling, true);
            _setOption(ref options, ComparisonOptions.DoNotOutputCommentHeader, true);

            // additional script generation & annoying options
            _setOption(ref options, ComparisonOptions.IncludeDependencies, settings.SyncOptionIncludeDependentObjects);
            _setOption(ref options, ComparisonOptions.DropAndCreateInsteadOfAlter, settings.SyncOptionUseDropCreateInsteadOfAlter);
            // Copies the setting directly. When it is false, CreateCompareOptionsForProject may
            // still turn it on afterwards for pending deletes.
            _setOption(ref options, ComparisonOptions.ObjectExistenceChecks, settings.SyncOptionIncludeExistenceChecks);
            _setOption(ref options, ComparisonOptions.DisableAndReenableDdlTriggers, settings.SyncOptionDisableDdlTriggers);

            // this setting needs to be false, otherwise when sqlcmd variables are changed, we get false positive schema drift 
            // normally the sqlcmd variables and referenced database in the DACPAC are different.
            _setOption(ref options, ComparisonOptions.AddDatabaseUseStatement, false);
        }

        /// <summary>
        /// Forwards to CompareOptionsHelpers.SetOption. The ref parameter lets a replaced options
        /// object reach the caller.
        /// </summary>
        private static void _setOption(ref IComparisonOptions optionsCollection, IComparisonOptions option, bool newState)
        {
            CompareOptionsHelpers.SetOption(ref optionsCollection, option, newState);
        }

        /// <summary>
        /// Sub-options are combined with Add and Remove, whose results are stored back into the ref
        /// parameter: true adds the option and false removes it.
        /// </summary>
        private static void _setOption(ref IDataComparisonSuboptions optionsCollection, IDataComparisonSuboptions option, bool newState)
        {
            if (newState)
            {
                optionsCollection = optionsCollection.Add(option);
            }
            else
            {
                optionsCollection = optionsCollection.Remove(option);
            }
        }

    }
}

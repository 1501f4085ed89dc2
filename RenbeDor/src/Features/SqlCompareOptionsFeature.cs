/*
 * Detects and resets project-level overrides of SQL comparison options. A static table pairs each
 * comparison option with the settings key its boolean is stored under. IsEnabled reads those keys
 * through the project settings storage and reports true as soon as one stored value differs from
 * that option's default. Disable walks the same table and writes the default back wherever a
 * stored value differs. In both paths a key with no stored value counts as default, so after
 * Disable runs, IsEnabled finds every stored value equal to its default.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Licensing;
using RenbeDor.Settings;

namespace RenbeDor.Features
{
    public class SqlCompareOptionsFeature : IProFeature
    {
        /// <summary>
        /// Both IsEnabled and Disable iterate this one table, so an option added here is covered by
        /// both, and an option absent from it is neither detected nor reset. Several keys are
        /// worded differently from their option, for example ForceColumnOrder is stored as
        /// SyncOptionIgnoreColumnsOrder, so existing keys must stay exactly as written to keep
        /// matching stored values.
        /// </summary>
        private static readonly IDictionary<IComparisonOptions, string> optionSettingKeys =
            new Dictionary<IComparisonOptions, string>()
            {
                {ComparisonOptions.IgnoreExtendedProperties, "SyncOptionIgnoreExtendedProperties"},
                {ComparisonOptions.IgnoreComments, "SyncOptionIgnoreCommentsInBodies"},
                {ComparisonOptions.IgnoreQuotedIdentifiersAndAnsiNullSettings, "SyncOptionIgnoreAnsiOptions"},
                {ComparisonOptions.IgnoreCollations, "SyncOptionIgnoreCollations"},
                {ComparisonOptions.ForceColumnOrder, "SyncOptionIgnoreColumnsOrder"},
                {ComparisonOptions.IgnoreWhiteSpace, "SyncOptionIgnoreWhiteSpace"},
                {ComparisonOptions.IgnoreDatabaseAndServerName, "SyncOptionIgnoreSynonymDatabaseAndServerName"},
                {ComparisonOptions.IgnoreTSqlT, "SyncOptionIgnoretSQLt"},
                {ComparisonOptions.IgnoreTriggers, "SyncOptionIgnoreDmlTriggers"},
                {ComparisonOptions.IgnoreInsteadOfTriggers, "SyncOptionIgnoreInsteadOfTriggers"},
                {ComparisonOptions.IgnoreBindings, "SyncOptionIgnoreBindings"},
                {ComparisonOptions.IgnoreQueueEventNotifications, "SyncOptionIgnoreQueueEventNotifications"},
                {ComparisonOptions.IgnoreSquareBrackets, "SyncOptionIgnoreSquareBrackets"},
                {ComparisonOptions.IgnoreWithElementOrder, "SyncOptionIgnoreWithElementOrder"},
                {ComparisonOptions.IgnoreWithEncryption, "SyncOptionIgnoreWithEncryption"},
                {ComparisonOptions.IgnoreFileGroups, "SyncOptionIgnoreDataspaces"},
                {ComparisonOptions.IgnoreNotForReplication, "SyncOptionIgnoreConstraintNotForReplicationAttribute"},
                {ComparisonOptions.IgnoreReplicationTriggers, "SyncOptionIgnoreReplicationTriggers"},
                {ComparisonOptions.IgnoreFillFactor, "SyncOptionIgnoreFillFactor"},
                {ComparisonOptions.IgnoreIndexLockProperties, "SyncOptionIgnoreIndexLockAttributes"},
                {ComparisonOptions.IgnoreStatistics, "SyncOptionIgnoreStatistics"},
                {ComparisonOptions.IgnoreSchemaObjectAuthorization, "SyncOptionIgnoreSchemaObjectAuthorization"},
                {ComparisonOptions.IgnoreStatisticsNorecompute, "SyncOptionIgnoreStatisticsNorecompute"},
                {ComparisonOptions.ConsiderNextFilegroupInPartitionSchemes, "SyncOptionConsiderNextFilegroupInPartitionSchemes"},
                {ComparisonOptions.IgnorePermissions, "SyncOptionIgnorePermissions"},
                {ComparisonOptions.IgnoreWithNocheck, "SyncOptionIgnoreConstraintWithNoCheckAttribute"},
                {ComparisonOptions.IgnoreNocheckAndWithNocheck, "SyncOptionIgnoreNocheckAndWithNocheckAttributes"},
                {ComparisonOptions.IgnoreIndexes, "SyncOptionIgnoreIndexes"},
                {ComparisonOptions.IgnoreIdentitySeedAndIncrement, "SyncOptionIgnoreIdentitySeedAndIncrement"},
                {ComparisonOptions.IgnoreDataCompression, "SyncOptionIgnoreDataCompression"},
                {ComparisonOptions.IgnoreFullTextIndexing, "SyncOptionIgnoreFullTextIndexing"},
                {ComparisonOptions.IgnoreUserProperties, "SyncOptionIgnoreUserProperties"},
                {ComparisonOptions.IgnoreUsers, "SyncOptionIgnoreUsersPermissionsAndRoleMemberships"},
                {ComparisonOptions.AddWithEncryption, "SyncOptionAddWithEncryption"},
                {ComparisonOptions.DecryptPost2KEncryptedObjects, "SyncOptionDecryptEncryptedObjects"},
                {ComparisonOptions.UseCompatibilityLevel, "SyncOptionUseCompatibilityLevel"},
                {ComparisonOptions.IncludeDependencies, "SyncOptionIncludeDependentObjects"},
                {ComparisonOptions.ObjectExistenceChecks, "SyncOptionIncludeExistenceChecks"},
                {ComparisonOptions.DropAndCreateInsteadOfAlter, "SyncOptionUseDropCreateInsteadOfAlter"},
                {ComparisonOptions.DisableAndReenableDdlTriggers, "SyncOptionDisableDdlTriggers"},
                {ComparisonOptions.CaseSensitiveObjectDefinition, "SyncOptionCaseSensitiveObjectDefinition"}
            };

        /// <summary>
        /// Both dependencies are injected by the constructor and held for the object's lifetime;
        /// storage supplies the per-project values that are checked and rewritten below.
        /// </summary>
        private readonly IProjectSettingsStorage _storage;
        private readonly ISentry _sentry;

        public SqlCompareOptionsFeature(IProjectSettingsStorage storage, ISentry sentry)
        {
            _storage = storage;
            _sentry = sentry;
        }
        public string Name
        {
            get { return FeatureUpsellMessages.SqlCompareOptionsUpsell; }
        }

        public Changeable<bool> ShouldShowRosette
        {
            // Passes through the sentry's changeable value rather than computing one of its own.
            get { return _sentry.ShouldShowRosettes; }
        }

        public bool IsEnabled
        {
            // Any stops at the first option whose stored value is not its default, so later keys
            // are not read once an override is found.
            get { return optionSettingKeys.Any(IsNotDefault); }
        }
        
        private bool IsNotDefault(KeyValuePair<IComparisonOptions, string> kvp)
        {
            // A null result means the key has no stored value, and that option is then treated as
            // still being at its default.
            var actualValue = _storage.GetBoolean(kvp.Value);
            if (actualValue == null) return false;
            var defaultValue = DefaultSqlCompareOptions.DefaultFor(kvp.Key);
            // Example: a stored false for an option whose default is true returns true here, which
            // makes IsEnabled true.
            if (actualValue != defaultValue) return true;
            return actualValue == null; 
        }

        public void Disable()
        {
            foreach (var kvp in optionSettingKeys)
            {
                var defaultValue = DefaultSqlCompareOptions.DefaultFor(kvp.Key);
                var actualValue = _storage.GetBoolean(kvp.Value);
                // Unset keys stay unset and matching values are skipped, so only options that are
                // actually overridden cause a write.
                if (actualValue == null || actualValue == defaultValue)
                {
                    continue;
                }
                // The default is saved instead of the key being removed, so the stored value
                // afterwards equals the default and IsNotDefault returns false for this option.
                _storage.Save(kvp.Value, defaultValue);
            }
        }
    }
}

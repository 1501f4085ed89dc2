/*
 * Publishes a fixed set of comparison option values as static readonly fields, each filled by one
 * call on a single SqlCompareOptionsProvider created as the first step of type initialization. The
 * provider instance is the only state the fields share. The runtime runs the initializers once,
 * top to bottom, at or before the first read of any field. Callers read these fields directly, and
 * no code here builds, merges or changes an option, so what each value holds is decided entirely
 * by the provider.
 */
using RenbeDor.Comparison.SqlCompare;

namespace RenbeDor.Comparison.Facade
{
    /// <summary>
    /// Each field is read once from the provider during type initialization and kept for the life
    /// of the process, so callers compare and combine these same instances.
    /// </summary>
    public static class ComparisonOptions
    {
        /// <summary>
        /// This must stay declared above the fields that read it, because static initializers run
        /// in textual order and a field placed before it would see a null provider.
        /// </summary>
        private static readonly IComparisonOptionsProvider Provider = new SqlCompareOptionsProvider();

        /// <summary>
        /// Default is the provider's own option set; DefaultSqlCompareOptions tests membership in
        /// it for any option it does not override.
        /// </summary>
        public static readonly IComparisonOptions Default = Provider.GetDefault();

        /// <summary>
        /// From here down every field has the same shape: it calls one parameterless provider
        /// method and stores the result unchanged. A new option needs a matching provider method
        /// and a field placed anywhere below Provider, and its position only decides when its call
        /// runs.
        /// </summary>
        public static readonly IComparisonOptions ObjectExistenceChecks = Provider.GetObjectExistenceChecks();

        public static readonly IComparisonOptions NoTransactions = Provider.GetNoTransactions();

        public static readonly IComparisonOptions NoErrorHandling = Provider.GetNoErrorHandling();

        public static readonly IComparisonOptions DoNotOutputCommentHeader = Provider.GetDoNotOutputCommentHeader();

        public static readonly IComparisonOptions IncludeDependencies = Provider.GetIncludeDependencies();

        public static readonly IComparisonOptions DropAndCreateInsteadOfAlter = Provider.GetDropAndCreateInsteadOfAlter();

        public static readonly IComparisonOptions DisableAndReenableDdlTriggers = Provider.GetDisableAndReenableDdlTriggers();

        public static readonly IComparisonOptions SeparateTriggers = Provider.GetSeparateTriggers();

        public static readonly IComparisonOptions ThrowOnFileParseFailed = Provider.GetThrowOnFileParseFailed();

        public static readonly IComparisonOptions IgnoreExtendedProperties = Provider.GetIgnoreExtendedProperties();

        /// <summary>
        /// Static initializers run in the textual order shown, so the provider receives its calls
        /// in this sequence. If a provider method ever relied on an earlier call, reordering these
        /// fields would change its result.
        /// </summary>
        public static readonly IComparisonOptions IgnoreComments = Provider.GetIgnoreComments();

        public static readonly IComparisonOptions IgnoreQuotedIdentifiersAndAnsiNullSettings = Provider.GetIgnoreQuotedIdentifiersAndAnsiNullSettings();

        public static readonly IComparisonOptions IgnoreCollations = Provider.GetIgnoreCollations();

        public static readonly IComparisonOptions ForceColumnOrder = Provider.GetForceColumnOrder();

        public static readonly IComparisonOptions IgnoreTriggers = Provider.GetIgnoreTriggers();

        public static readonly IComparisonOptions IgnoreInsteadOfTriggers = Provider.GetIgnoreInsteadOfTriggers();

        public static readonly IComparisonOptions IgnoreBindings = Provider.GetIgnoreBindings();

        public static readonly IComparisonOptions IgnoreQueueEventNotifications = Provider.GetIgnoreQueueEventNotifications();

        public static readonly IComparisonOptions IgnoreSquareBrackets = Provider.GetIgnoreSquareBrackets();

        public static readonly IComparisonOptions IgnoreWithElementOrder = Provider.GetIgnoreWithElementOrder();

        public static readonly IComparisonOptions IgnoreWithEncryption = Provider.GetIgnoreWithEncryption();

        /// <summary>
        /// Being readonly, these fields can be assigned only by their initializers, so a caller
        /// needing different behavior has to pass its own IComparisonOptions rather than replace a
        /// value here.
        /// </summary>
        public static readonly IComparisonOptions IgnoreFileGroups = Provider.GetIgnoreFileGroups();

        public static readonly IComparisonOptions IgnoreNotForReplication = Provider.GetIgnoreNotForReplication();

        public static readonly IComparisonOptions IgnoreFillFactor = Provider.GetIgnoreFillFactor();

        public static readonly IComparisonOptions IgnoreIndexLockProperties = Provider.GetIgnoreIndexLockProperties();

        public static readonly IComparisonOptions IgnoreStatistics = Provider.GetIgnoreStatistics();

        public static readonly IComparisonOptions IgnoreSchemaObjectAuthorization = Provider.GetIgnoreSchemaObjectAuthorization();

        public static readonly IComparisonOptions IgnoreStatisticsNorecompute = Provider.GetIgnoreStatisticsNorecompute();

        public static readonly IComparisonOptions ConsiderNextFilegroupInPartitionSchemes = Provider.GetConsiderNextFilegroupInPartitionSchemes();

        public static readonly IComparisonOptions IgnoreIndexes = Provider.GetIgnoreIndexes();

        public static readonly IComparisonOptions IgnorePermissions = Provider.GetIgnorePermissions();

        public static readonly IComparisonOptions IgnoreWithNocheck = Provider.GetIgnoreWithNocheck();

        /// <summary>
        /// This field and IgnoreWithNocheck above come from two distinct provider methods. Nothing
        /// here derives one from the other, so how far they overlap is decided by the provider
        /// alone.
        /// </summary>
        public static readonly IComparisonOptions IgnoreNocheckAndWithNocheck = Provider.GetIgnoreNocheckAndWithNocheck();

        public static readonly IComparisonOptions IgnoreDataCompression = Provider.GetIgnoreDataCompression();

        public static readonly IComparisonOptions IgnoreDatabaseAndServerName = Provider.GetIgnoreDatabaseAndServerName();

        /// <summary>
        /// The field name keeps the casing IgnoreTSqlT while the provider method is spelled
        /// GetIgnoreTsqlt; renaming either affects different callers.
        /// </summary>
        public static readonly IComparisonOptions IgnoreTSqlT = Provider.GetIgnoreTsqlt();

        public static readonly IComparisonOptions IgnoreIdentitySeedAndIncrement = Provider.GetIgnoreIdentitySeedAndIncrement();

        public static readonly IComparisonOptions IgnoreUserProperties = Provider.GetIgnoreUserProperties();

        public static readonly IComparisonOptions IgnoreUsers = Provider.GetIgnoreUsers();

        public static readonly IComparisonOptions AddWithEncryption = Provider.GetAddWithEncryption();

        /// <summary>
        /// If any provider call such as this one throws, type initialization fails and is not
        /// retried. Every later read of any field in the class, including ones whose calls had
        /// already succeeded, then throws TypeInitializationException.
        /// </summary>
        public static readonly IComparisonOptions DecryptPost2KEncryptedObjects = Provider.GetDecryptPost2KEncryptedObjects();

        public static readonly IComparisonOptions UseCompatibilityLevel = Provider.GetUseCompatibilityLevel();

        /// <summary>
        /// Together with IgnoreSystemNamedConstraintNames below, this gives two separate options,
        /// each obtained from its own provider call.
        /// </summary>
        public static readonly IComparisonOptions IgnoreConstraintNames = Provider.GetIgnoreConstraintNames();

        public static readonly IComparisonOptions IgnoreSystemNamedConstraintNames = Provider.GetIgnoreSystemNamedConstraintNames();

        public static readonly IComparisonOptions IgnoreKeys = Provider.GetIgnoreKeys();

        public static readonly IComparisonOptions IgnoreCertificatesAndCryptoKeys = Provider.GetIgnoreCertificatesAndCryptoKeys();

        public static readonly IComparisonOptions IgnoreChecks = Provider.GetIgnoreChecks();

        public static readonly IComparisonOptions IgnoreIdentityProperties = Provider.GetIgnoreIdentityProperties();

        /// <summary>
        /// Whether two fields refer to the same instance or hold equal values depends on what the
        /// provider returns, not on this class.
        /// </summary>
        public static readonly IComparisonOptions IgnoreTriggerOrder = Provider.GetIgnoreTriggerOrder();

        public static readonly IComparisonOptions IgnoreFullTextIndexing = Provider.GetIgnoreFullTextIndexing();

        public static readonly IComparisonOptions IgnoreReplicationTriggers = Provider.GetIgnoreReplicationTriggers();

        public static readonly IComparisonOptions IgnoreWhiteSpace = Provider.GetIgnoreWhiteSpace();

        public static readonly IComparisonOptions CaseSensitiveObjectDefinition = Provider.GetCaseSensitiveObjectDefinition();

        public static readonly IComparisonOptions AddDatabaseUseStatement = Provider.GetAddDatabaseUseStatement();

        public static readonly IComparisonOptions NoDeploymentLogging = Provider.GetNoDeploymentLogging();

        /// <summary>
        /// This is the last initializer to run. Like the others, it stores whatever the provider
        /// returns without a check, so a null result would only surface when a caller first uses
        /// this field.
        /// </summary>
        public static readonly IComparisonOptions SsdtCompatibleOptions = Provider.GetSsdtCompatibleOptions();
    }
}

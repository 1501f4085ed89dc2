/*
 * Exposes data-comparison options as static members, all taken from one
 * SqlCompareDataOptionsProvider. DefaultFor asks the provider for the defaults matching a product
 * string. The nested Sql, Mapping and Comparison classes hold suboption values fetched from the
 * same provider, grouped by the area they affect. Each value is fetched only once, when its nested
 * class first initializes, and the same instance is then shared by every caller.
 */
using RenbeDor.Comparison.SqlCompare;

namespace RenbeDor.Comparison.Facade
{
    public static class DataComparisonOptions
    {
        /// <summary>
        /// The nested classes' initializers read this field, so it has to be ready before any of
        /// them run. Touching a nested member first runs this class's static setup, which fills the
        /// field.
        /// </summary>
        private static readonly IDataComparisonOptionsProvider Provider = new SqlCompareDataOptionsProvider();

        public static IDataComparisonOptions DefaultFor(string productInfo)
        {
            // The product string is passed through unchanged; this method adds no checks of its
            // own.
            return Provider.GetDefaultFor(productInfo);
        }

        public static class Sql
        {
            /// <summary>
            /// Because these are readonly fields, this suboption is fetched once and the same
            /// object is handed out on every read.
            /// </summary>
            public static readonly IDataComparisonSuboptions DontUseTransactions = Provider.GetDontUseTransactions();

            public static readonly IDataComparisonSuboptions DdlTriggerDisable = Provider.GetDdlTriggerDisable();

            public static readonly IDataComparisonSuboptions TransportClrBinary = Provider.GetTransportClrBinary();

            public static readonly IDataComparisonSuboptions DisableKeys = Provider.GetDisableKeys();

            public static readonly IDataComparisonSuboptions DropConstraintsAndIndexes = Provider.GetDropConstraintsAndIndexes();

            public static readonly IDataComparisonSuboptions DisableTriggers = Provider.GetDisableTriggers();

            public static readonly IDataComparisonSuboptions DontOutputComments = Provider.GetDontOutputComments();

            public static readonly IDataComparisonSuboptions ReseedIdentity = Provider.GetReseedIdentity();

            public static readonly IDataComparisonSuboptions SkipFkChecks = Provider.GetSkipFkChecks();
        }

        public static class Mapping
        {
            /// <summary>
            /// Fetched when Mapping first initializes, independently of the Sql and Comparison
            /// groups.
            /// </summary>
            public static readonly IDataComparisonSuboptions IncludeTimestamps = Provider.GetIncludeTimestamps();

            public static readonly IDataComparisonSuboptions IncludeIndexedViews = Provider.GetIncludeIndexedViews();

            public static readonly IDataComparisonSuboptions CaseSensitiveObjectDefinition = Provider.GetCaseSensitiveObjectDefinition();

            public static readonly IDataComparisonSuboptions IgnoreUnderscores = Provider.GetIgnoreUnderscores();
        }

        public static class Comparison
        {
            /// <summary>
            /// Fetched when Comparison first initializes; like the other groups, it relies only on
            /// the shared provider.
            /// </summary>
            public static readonly IDataComparisonSuboptions ForceBinaryCollation = Provider.GetForceBinaryCollation();

            public static readonly IDataComparisonSuboptions TrimTrailingSpaces = Provider.GetTrimTrailingSpaces();

            public static readonly IDataComparisonSuboptions CompressTemporaryFiles = Provider.GetCompressTemporaryFiles();

            public static readonly IDataComparisonSuboptions TreatEmptyStringAsNull = Provider.GetTreatEmptyStringAsNull();

            public static readonly IDataComparisonSuboptions UseChecksumComparison = Provider.GetUseChecksumComparison();

            public static readonly IDataComparisonSuboptions UseFullPrecisionForComparison = Provider.GetUseFullPrecisionForComparison();
        }
    }
}

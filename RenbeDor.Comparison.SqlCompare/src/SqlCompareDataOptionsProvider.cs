/*
 * Builds data comparison options for callers by creating engine option values and passing them
 * through SqlCompareConvert, so callers never handle engine types. The class holds no state, and
 * each call builds a new value. Callers start from GetDefaultFor and then change the result with
 * the single-flag getters. The resulting options reach an engine session through the Options
 * setter of SqlCompareDataComparison, which converts them back.
 */
using ZalriLio.SQLCompare.Engine;
using System;

namespace RenbeDor.Comparison.SqlCompare
{
    /// <summary>
    /// Gives default data options and single flags from the engine's three option enums. Each flag
    /// wraps only its own enum, so it can only be added to or removed from the group of that same
    /// type.
    /// </summary>
    public class SqlCompareDataOptionsProvider : IDataComparisonOptionsProvider
    {
        /// <summary>
        /// The engine options object is built here and then converted. SqlCompareDataComparison's
        /// Options getter also goes through FromDataOptions, so defaults and options read back from
        /// a session arrive in the same wrapped form.
        /// </summary>
        public IDataComparisonOptions GetDefaultFor(string productInfo)
        {
            // Defaults: mapping ignores case, includes timestamps and allows mismatched schemas;
            // no comparison flags; SQL output disables keys and writes comments. productInfo goes
            // to the engine unchanged.
            return SqlCompareConvert.FromDataOptions(
                new EngineDataCompareOptions(MappingOptions.IgnoreCase | MappingOptions.IncludeTimestamps | MappingOptions.MismatchedSchemas, ComparisonOptions.None, SqlOptions.DisableKeys | SqlOptions.OutputCommentHeader, productInfo)
            );
        }

        /// <summary>
        /// The getters from here through GetSkipFkChecks all wrap SqlOptions values. The default
        /// options already set DisableKeys and OutputCommentHeader from this group.
        /// </summary>
        public IDataComparisonSuboptions GetDontUseTransactions()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.DontUseTransactions);
        }

        public IDataComparisonSuboptions GetDdlTriggerDisable()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.DDLTriggerDisable);
        }

        public IDataComparisonSuboptions GetTransportClrBinary()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.TransportCLRBinary);
        }

        /// <summary>
        /// DisableKeys is already part of the default SQL options, so this getter matters mainly
        /// when starting from options that lack it.
        /// </summary>
        public IDataComparisonSuboptions GetDisableKeys()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.DisableKeys);
        }

        public IDataComparisonSuboptions GetDropConstraintsAndIndexes()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.DropConstraintsAndIndexes);
        }

        public IDataComparisonSuboptions GetDisableTriggers()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.DisableTriggers);
        }

        /// <summary>
        /// This is a separate SqlOptions value from the OutputCommentHeader flag set in the
        /// defaults.
        /// </summary>
        public IDataComparisonSuboptions GetDontOutputComments()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.DontOutputComments);
        }

        public IDataComparisonSuboptions GetReseedIdentity()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.ReseedIdentity);
        }

        public IDataComparisonSuboptions GetSkipFkChecks()
        {
            return SqlCompareConvert.FromDataSuboptions(SqlOptions.SkipFkChecks);
        }

        /// <summary>
        /// The getters from here through GetIgnoreUnderscores wrap MappingOptions values.
        /// IncludeTimestamps is already among the default mapping flags.
        /// </summary>
        public IDataComparisonSuboptions GetIncludeTimestamps()
        {
            return SqlCompareConvert.FromDataSuboptions(MappingOptions.IncludeTimestamps);
        }

        public IDataComparisonSuboptions GetIncludeIndexedViews()
        {
            return SqlCompareConvert.FromDataSuboptions(MappingOptions.IncludeIndexedViews);
        }

        public IDataComparisonSuboptions GetCaseSensitiveObjectDefinition()
        {
            return SqlCompareConvert.FromDataSuboptions(MappingOptions.CaseSensitiveObjectDefinition);
        }

        public IDataComparisonSuboptions GetIgnoreUnderscores()
        {
            return SqlCompareConvert.FromDataSuboptions(MappingOptions.IgnoreUnderscores);
        }

        /// <summary>
        /// The remaining getters wrap ComparisonOptions values. The defaults start from
        /// ComparisonOptions.None, so each of these flags is off unless a caller adds it.
        /// </summary>
        public IDataComparisonSuboptions GetForceBinaryCollation()
        {
            return SqlCompareConvert.FromDataSuboptions(ComparisonOptions.ForceBinaryCollation);
        }

        public IDataComparisonSuboptions GetTrimTrailingSpaces()
        {
            return SqlCompareConvert.FromDataSuboptions(ComparisonOptions.TrimTrailingSpaces);
        }

        public IDataComparisonSuboptions GetCompressTemporaryFiles()
        {
            return SqlCompareConvert.FromDataSuboptions(ComparisonOptions.CompressTemporaryFiles);
        }

        public IDataComparisonSuboptions GetTreatEmptyStringAsNull()
        {
            return SqlCompareConvert.FromDataSuboptions(ComparisonOptions.TreatEmptyStringAsNull);
        }

        public IDataComparisonSuboptions GetUseChecksumComparison()
        {
            return SqlCompareConvert.FromDataSuboptions(ComparisonOptions.UseChecksumComparison);
        }

        public IDataComparisonSuboptions GetUseFullPrecisionForComparison()
        {
            return SqlCompareConvert.FromDataSuboptions(ComparisonOptions.UseFullPrecisionForComparison);
        }
    }
}

namespace RenbeDor.Comparison
{
    /// <summary>
    /// GetDefaultFor chooses full defaults by database product name. Every other getter returns one
    /// sub-option set to Add to, or Remove from, SqlOptions, MappingOptions or ComparisonOptions.
    /// </summary>
    public interface IDataComparisonOptionsProvider
    {
        /// <summary>
        /// Return the default options.
        /// The options are determined based on the db product name.
        /// </summary>
        IDataComparisonOptions GetDefaultFor(string productInfo);

        /// <summary>
        /// Options which prevent the generation of transactional statements in the output script.
        /// </summary>
        IDataComparisonSuboptions GetDontUseTransactions();

        /// <summary>
        /// Options which Disable/Re-enable DDL triggers during execution.
        /// </summary>
        IDataComparisonSuboptions GetDdlTriggerDisable();

        /// <summary>
        /// Options which transport binary data as CLR hex objects instead of binary objects to modify the type of data contained.
        /// </summary>
        IDataComparisonSuboptions GetTransportClrBinary();

        /// <summary>
        /// Options to disable keys before INSERTing data. These are reenabled after completion.
        /// </summary>
        IDataComparisonSuboptions GetDisableKeys();

        /// <summary>
        /// Options to drop foreign key constraints on a per-table basis before generating INSERT statements. These are reenabled after completion.
        /// </summary>
        IDataComparisonSuboptions GetDropConstraintsAndIndexes();

        /// <summary>
        /// Options which disable triggers before INSERTing data. These are reenabled after completion.
        /// </summary>
        IDataComparisonSuboptions GetDisableTriggers();

        /// <summary>
        /// Options which prevent the generation of comments in the output script.
        /// </summary>
        IDataComparisonSuboptions GetDontOutputComments();

        /// <summary>
        /// Options to reseed identity columns after completion.
        /// </summary>
        IDataComparisonSuboptions GetReseedIdentity();

        /// <summary>
        /// Options to skip inline foreign key checks. These are reenabled after completion.
        /// </summary>
        IDataComparisonSuboptions GetSkipFkChecks();

        /// <summary>
        /// Options to include timestamps in the generated scripts.
        /// </summary>
        IDataComparisonSuboptions GetIncludeTimestamps();

        /// <summary>
        /// Sub-options to include indexed views. Like the other getters, the result is applied with
        /// Add on one of the three IDataComparisonOptions parts.
        /// </summary>
        IDataComparisonSuboptions GetIncludeIndexedViews();

        /// <summary>
        /// Options to force string comparisons to be case-sensitive.
        /// </summary>
        IDataComparisonSuboptions GetCaseSensitiveObjectDefinition();

        /// <summary>
        /// Options to normalize underscores before comparison.
        /// </summary>
        IDataComparisonSuboptions GetIgnoreUnderscores();

        /// <summary>
        /// Options to force binary collation for string comparisons.
        /// </summary>
        IDataComparisonSuboptions GetForceBinaryCollation();

        /// <summary>
        /// Options to ignore trailing whitespace in string comparisons.
        /// </summary>
        IDataComparisonSuboptions GetTrimTrailingSpaces();

        /// <summary>
        /// Options to gzip temporary files used in the migration.
        /// </summary>
        IDataComparisonSuboptions GetCompressTemporaryFiles();

        /// <summary>
        /// Options to normalize empty strings to be the same as NULLs.
        /// </summary>
        IDataComparisonSuboptions GetTreatEmptyStringAsNull();

        /// <summary>
        /// Options to use checksum comparison, instead of hashed comparison.
        /// </summary>
        IDataComparisonSuboptions GetUseChecksumComparison();

        /// <summary>
        /// Options to use full precision in datetime comparisons.
        /// </summary>
        IDataComparisonSuboptions GetUseFullPrecisionForComparison();
    }
}

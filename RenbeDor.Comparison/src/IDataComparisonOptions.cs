namespace RenbeDor.Comparison
{
    /// <summary>
    /// Holds three separate sub-option sets, one each for creating mappings, comparing data and
    /// generating the migration script.
    /// </summary>
    public interface IDataComparisonOptions
    {
        /// <summary>
        /// Options used by <see cref="ISqlProvider.GetMigrationSql"/> when generating a script.
        /// </summary>
        IDataComparisonSuboptions SqlOptions { get; set; }

        /// <summary>
        /// Options used when creating mappings.
        /// <see cref="ITableMappings.CreateMappings"/>
        /// </summary>
        IDataComparisonSuboptions MappingOptions { get; set; }

        /// <summary>
        /// Options used when comparing databases.
        /// <see cref="IDataComparison.CompareDatabases"/>
        /// </summary>
        IDataComparisonSuboptions ComparisonOptions { get; set; }
    }
}

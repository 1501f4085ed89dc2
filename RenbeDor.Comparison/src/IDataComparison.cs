namespace RenbeDor.Comparison
{
    /// <summary>
    /// Set Options and call CompareDatabases before reading TableDifferences, which holds the
    /// results of that call.
    /// </summary>
    public interface IDataComparison
    {
        /// <summary>
        /// Options for CompareDatabases.
        /// </summary>
        IDataComparisonOptions Options { get; set; }

        /// <summary>
        /// Results of CompareDatabases.
        /// </summary>
        IDatabaseDataDifferences TableDifferences { get; }

        /// <summary>
        /// Compare data in two databases according to the given table mappings.
        /// 
        /// Results can be retrieved from <see cref="TableDifferences"/>.
        /// </summary>
        void CompareDatabases(IDatabase source, IDatabase target, ITableMappings mappings);

        event StatusEventHandler Status;
    }
}

namespace RenbeDor.Comparison
{
    /// <summary>
    /// GetMigrationSql reads Options, so set them before calling it; Block holds a script that can
    /// be deployed.
    /// </summary>
    public interface ISqlProvider
    {
        /// <summary>
        /// Options used in <see cref="GetMigrationSql"/>.
        /// </summary>
        IDataComparisonOptions Options { get; set; }

        /// <summary>
        /// Script which can be deployed to synchronize data between two databases.
        /// </summary>
        IExecutionBlock Block { get; }

        /// <summary>
        /// Creates a Migration script.
        /// </summary>
        IExecutionBlock GetMigrationSql(IDataComparison comparison, bool runOnTwo);
    }
}

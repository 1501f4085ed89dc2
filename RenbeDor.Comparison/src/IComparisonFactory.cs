namespace RenbeDor.Comparison
{
    /// <summary>
    /// The comparison factory is responsible for creating our comparison domain objects.
    /// </summary>
    public interface IComparisonFactory
    {
        /// <summary>
        /// A comparison generates synchronization scripts.
        /// </summary>
        IComparison CreateComparison();

        /// <summary>
        /// A single database contains database objects.
        /// </summary>
        IDatabase CreateDatabase();

        /// <summary>
        /// A database can be created from a script folder.
        /// </summary>
        IScriptDatabaseInformation CreateScriptDatabaseInformation();

        /// <summary>
        /// A database can be created from a live connection.
        /// </summary>
        ILiveConnectionInstructions CreateLiveConnectionInstructions(string connectionString);

        /// <summary>
        /// A data comparison object compares the data in two databases.
        /// </summary>
        IDataComparison CreateDataComparison();

        /// <summary>
        /// Table mappings describe a mapping of tables with one database to a specific script from the script database.
        /// </summary>
        ITableMappings CreateTableMappings();

        /// <summary>
        /// A sql provider is responsible for generating the data synchronization script.
        /// </summary>
        ISqlProvider CreateSqlProvider();

        /// <summary>
        /// Creates a folder data source for the given folder.
        /// 
        /// see also <see cref="IFolderDataSource.RefreshFromPath"/>
        /// </summary>
        IFolderDataSource CreateFolderDataSource(string folder);
    }
}

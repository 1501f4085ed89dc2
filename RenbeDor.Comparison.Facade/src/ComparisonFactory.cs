/*
 * Gives callers one static entry point for creating comparison, database, connection,
 * data-comparison, mapping, provider and folder-source objects. Every method passes its call
 * straight to a single SqlCompareFactory instance, so callers never name that implementation
 * themselves. No method adds arguments or checks of its own; connection strings and folder paths
 * go through unchanged.
 */
using RenbeDor.Comparison.SqlCompare;

namespace RenbeDor.Comparison.Facade
{
    public static class ComparisonFactory
    {
        /// <summary>
        /// Created once, when the class first initializes, and then shared by every call; any state
        /// the factory keeps is therefore common to all callers.
        /// </summary>
        private static readonly IComparisonFactory Factory = new SqlCompareFactory();

        public static IComparison CreateComparison()
        {
            return Factory.CreateComparison();
        }

        public static IDatabase CreateDatabase()
        {
            return Factory.CreateDatabase();
        }

        public static IScriptDatabaseInformation CreateScriptDatabaseInformation()
        {
            return Factory.CreateScriptDatabaseInformation();
        }

        public static ILiveConnectionInstructions CreateLiveConnectionInstructions(string connectionString)
        {
            return Factory.CreateLiveConnectionInstructions(connectionString);
        }

        public static IDataComparison CreateDataComparison()
        {
            return Factory.CreateDataComparison();
        }

        public static ITableMappings CreateTableMappings()
        {
            return Factory.CreateTableMappings();
        }

        public static ISqlProvider CreateSqlProvider()
        {
            return Factory.CreateSqlProvider();
        }

        public static IFolderDataSource CreateFolderDataSource(string folder)
        {
            return Factory.CreateFolderDataSource(folder);
        }
    }
}

/*
 * Creates engine objects, either with their default constructors or from a folder or connection
 * string, and returns each one wrapped in its matching interface through SqlCompareConvert. It is
 * the only public type among these adapters.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
    public class SqlCompareFactory : IComparisonFactory
    {
        public IComparison CreateComparison()
        {
            // A comparison is backed by a new engine Work object.
            return SqlCompareConvert.FromComparison(new Work());
        }

        public IDatabase CreateDatabase()
        {
            return SqlCompareConvert.FromDatabase(new ZalriLio.SQLCompare.Engine.Database());
        }

        public IScriptDatabaseInformation CreateScriptDatabaseInformation()
        {
            return SqlCompareConvert.FromScriptDatabaseInformation(new ScriptDatabaseInformation());
        }

        public ILiveConnectionInstructions CreateLiveConnectionInstructions(string connectionString)
        {
            // The engine's LiveConnectionInstructions.FromConnectionString parses the connection
            // string; nothing is checked here first.
            return SqlCompareConvert.FromLiveConnectionInstructions(LiveConnectionInstructions.FromConnectionString(connectionString));
        }

        /// <inheritdoc/>
        public IDataComparison CreateDataComparison()
        {
            // Each data comparison is backed by a new engine ComparisonSession.
            return SqlCompareConvert.FromDataComparison(new ComparisonSession());
        }

        public ITableMappings CreateTableMappings()
        {
            return SqlCompareConvert.FromMappings(new TableMappings());
        }

        public ISqlProvider CreateSqlProvider()
        {
            return SqlCompareConvert.FromSqlProvider(new SqlProvider());
        }

        public IFolderDataSource CreateFolderDataSource(string folder)
        {
            return SqlCompareConvert.FromFolderDataSource(new FolderDataSource(folder));
        }
    }
}

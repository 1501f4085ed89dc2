/*
 * Builds live-connection instructions from a connection string and can redirect them to another
 * database first. The redirected string is then handed to ComparisonFactory like any other.
 */
using System.Data.SqlClient;

namespace RenbeDor.Comparison.Facade
{
    public static class ConnectionPropertiesFactory
    {
        public static ILiveConnectionInstructions CreateLiveConnectionInstructions(string connectionString, string databaseName = null)
        {
            // A null or empty name keeps the original string as given; any other name replaces the
            // target database.
            if (!string.IsNullOrEmpty(databaseName))
            {
                return ComparisonFactory.CreateLiveConnectionInstructions(ChangeDatabaseName(connectionString, databaseName));
            }

            return ComparisonFactory.CreateLiveConnectionInstructions(connectionString);
        }

        private static string ChangeDatabaseName(string connectionString, string newDatabaseName)
        {
            // The builder parses the whole string, so malformed input throws here. Setting
            // InitialCatalog replaces any Database or Initial Catalog key, and the string it emits
            // may use the builder's key names rather than the caller's.
            var builder = new SqlConnectionStringBuilder(connectionString)
            {
                InitialCatalog = newDatabaseName
            };
            return builder.ConnectionString;
        }
    }
}

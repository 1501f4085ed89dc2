using System.IO;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Connections;

namespace RenbeDor.SqlCompare
{
    public static class CompareSnapshotGenerator
    {
        public static FileInfo GenerateSnapshotFromDatabase(IDatabaseProject databaseProject)
        {
            var shadowDatabaseConnectionProperties = databaseProject.ShadowDatabaseProperties;

            // produce a file name to have the compare dump the scripted database
            var scriptToCreateShadowDb = new FileInfo(Path.GetTempFileName());
            using (var comparisonDatabase = ComparisonFactory.CreateDatabase())
            {
                // connection string properties are used
                var connectionProperties = Connections.ConnectionPropertiesFactory.CreateConnectionProperties(shadowDatabaseConnectionProperties);

                // get the default options from the default project type which is to just create one database schematically identical to our
                // shadow db
                var options = CompareOptionsProvider.ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDSP);
                comparisonDatabase.RegisterForSchemaComparison(connectionProperties, options);
                comparisonDatabase.SaveToDisk(scriptToCreateShadowDb.FullName);

                // The comparison database is disposed after the return, but the saved file
                // remains.
                return scriptToCreateShadowDb;
            }
        }
    }
}

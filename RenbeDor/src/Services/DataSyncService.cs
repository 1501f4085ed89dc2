/*
 * Generates a data-migration script from a data comparison, writes it to a temporary file, cleans
 * and reformats that file, then appends its text to the migration file. The SQL provider's Block
 * is disposed even if script generation fails, and the temporary file is removed whether or not
 * any step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Entities;
using log4net;
using RenbeDor.PendingChanges;
using RenbeDor.SqlCompare;
using RenbeDor.Properties;

namespace RenbeDor.Services
{
    public static class DataSyncService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseProject));

        public static void PerformDataSync(IDataComparison data, SqlDSP sqlDsp, FileInfo migrationFile, bool schemaSyncWasPerformed, IEnumerable<PendingChange> baselineChanges = null)
        {
            // GetTempFileName creates an empty file with a unique name; deleting it at once keeps
            // only the name, so SaveToFile writes a fresh file.
            var tempFile = new FileInfo(Path.GetTempFileName());
            tempFile.Delete();

            try
            {
                var sqlProvider = ComparisonFactory.CreateSqlProvider();
                sqlProvider.Options = data.Options;

                try // Dispose the block the SQL Compare SDK interface uses to hang onto the comparison database connection
                {
                    sqlProvider.GetMigrationSql(data, true).SaveToFile(tempFile.FullName);
                }
                finally
                {
                    // The null-conditional skips disposal when the provider never set a Block.
                    sqlProvider.Block?.Dispose();
                }

                CompareDataScriptCleaner.CleanupSql(tempFile, sqlDsp);
                // The prefix is a newline, plus the environment-reset text and a blank line only
                // when a schema sync already ran; the suffix is a newline followed by GO.
                CompareDataScriptFormatter.ReformatSql(tempFile, sqlDsp, baselineChanges, "\r\n" +
                        (schemaSyncWasPerformed ? Resources.SqlExecutionEnvironmentReset + "\r\n\r\n" : String.Empty),
                        "\r\nGO", Log);

                // Appending keeps whatever the migration file already holds ahead of the data
                // script.
                File.AppendAllText(migrationFile.FullName, File.ReadAllText(tempFile.FullName));
            }
            finally
            {
                // A fresh FileInfo checks whether the file exists now, rather than relying on
                // state held by tempFile.
                var temp2 = new FileInfo(tempFile.FullName);
                if (temp2.Exists)
                    temp2.Delete();
            }
        }
    }
}

/*
 * Writes a two-table insert script to a temporary file, reformats it in place as baseline data for
 * both tables, and checks that the rows are guarded and not duplicated.
 */
using System.IO;
using System.Text.RegularExpressions;
using log4net;
using RenbeDor.Entities;
using RenbeDor.PendingChanges;
using RenbeDor.SqlCompare;
using Xunit;

namespace RenbeDor.Tests.Core
{
    public class DataSyncScriptTests
    {
        // Both baseline tables are filled in one batch: that batch is wrapped once, so its rows
        // are inserted once.
        [Fact]
        public void BaselineTablesSharingABatchAreInsertedOnce()
        {
            var script = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sql"));
            // Both INSERTs come before a single GO, so they form one batch, with CRLF line
            // endings.
            File.WriteAllText(script.FullName, "INSERT INTO [dbo].[Country] ([Code]) VALUES ('NZ');\r\nINSERT INTO [dbo].[Currency] ([Code]) VALUES ('NZD');\r\nGO\r\n");
            try
            {
                var baselineChanges = new[]
                {
                    new PendingDataChange { ObjectOwner = "dbo", ObjectName = "Country" },
                    new PendingDataChange { ObjectOwner = "dbo", ObjectName = "Currency" }
                };
                // The file is rewritten at the same path, which is why the same FileInfo is read
                // back afterwards.
                CompareDataScriptFormatter.ReformatSql(script, SqlDSP.Sql130, baselineChanges, "", "", LogManager.GetLogger(typeof(DataSyncScriptTests)));

                var text = File.ReadAllText(script.FullName);
                Assert.StartsWith("IF NOT EXISTS (SELECT 1", text);
                // \s+ lets the formatter put any whitespace between INSERT and INTO; each table's
                // insert must still appear exactly once.
                Assert.Single(Regex.Matches(text, @"INSERT\s+INTO \[dbo\]\.\[Country\]"));
                Assert.Single(Regex.Matches(text, @"INSERT\s+INTO \[dbo\]\.\[Currency\]"));
            }
            finally
            {
                // Runs even when an assertion fails, so no temporary script is left behind.
                script.Delete();
            }
        }
    }
}

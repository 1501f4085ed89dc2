/*
 * Builds the migration log script for several tools versions and SQL Server platforms. It checks
 * that the script holds every column the log insert writes and includes an ALTER VIEW. A retired
 * tools version makes script creation throw an exception that names it. A nested visitor collects
 * the column names defined in the parsed script so they can be compared with the insert's column
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.Scripts;
using Xunit;

namespace RenbeDor.Tests.CoreResources
{
    public class MigrationLogScriptTests
    {
        // The log DDL of each tools version parses, in a custom schema (so the schema DDL is
        // included), and leaves a table holding every column the log insert writes.
        [Theory]
        [InlineData("1.3.1", SqlDSP.Sql90)]
        [InlineData("1.7", SqlDSP.Sql100)]
        [InlineData("1.11.1", SqlDSP.SqlAzureV12)]
        [InlineData("1.12", SqlDSP.Sql130)]
        public void MigrationLogDdlParsesAndHoldsTheInsertedColumns(string toolsVersion, SqlDSP sqlDsp)
        {
            var settings = new DatabaseProjectSettings { RenbeDorToolsVersion = toolsVersion, MigrationLogSchemaName = "deploy" };

            var script = MigrationLogScriptFactory.CreateScript(settings, sqlDsp);

            var columns = new ColumnCollector();
            script.Accept(columns);
            var insert = MigrationLogStatementGenerator.CreateMigrationLogInsertStatement("deploy", settings.MigrationLogTableName, sqlDsp,
                true, null, false, Guid.NewGuid(), "checksum", "0001_Test.sql", null);
            var insertedColumns = insert.InsertSpecification.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value);
            // Except leaves each inserted column that has no matching definition, comparing names
            // without regard to case, so Name and NAME match. An empty result means every inserted
            // column is defined somewhere in the script.
            Assert.Empty(insertedColumns.Except(columns.Names, StringComparer.OrdinalIgnoreCase));
            Assert.Contains(script.Batches.SelectMany(b => b.Statements), s => s is AlterViewStatement);
        }

        [Theory]
        [InlineData("1.0")]
        public void RetiredToolsVersionsAreRejected(string toolsVersion)
        {
            var settings = new DatabaseProjectSettings { RenbeDorToolsVersion = toolsVersion };

            // Assert.Throws matches the exact type, so a derived exception type would fail this
            // test.
            var e = Assert.Throws<Exception>(() => MigrationLogScriptFactory.CreateScript(settings, SqlDSP.Sql130));
            Assert.Contains(toolsVersion, e.Message);
        }

        /// <summary>
        /// Records the name of every ColumnDefinition the visitor reaches, in any table of the
        /// script, so duplicates across tables are kept.
        /// </summary>
        private class ColumnCollector : TSqlFragmentVisitor
        {
            public readonly List<string> Names = new List<string>();

            public override void Visit(ColumnDefinition node)
            {
                Names.Add(node.ColumnIdentifier.Value);
            }
        }
    }
}

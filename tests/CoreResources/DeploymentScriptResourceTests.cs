using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Baseline;
using RenbeDor.Entities;
using RenbeDor.Properties;
using RenbeDor.Scripts;
using RenbeDor.TransactSql;
using Xunit;

namespace RenbeDor.Tests.CoreResources
{
    public class DeploymentScriptResourceTests
    {
        // The frame of a patch script as GeneratePatchService writes it: preamble with a setvar
        // block, server/database precondition and footer. SQLCMD removes its own ":" command
        // lines before the server sees the text, so the test does the same.
        [Fact]
        public void PatchScriptHeaderParses()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RenbeDorTests_" + Guid.NewGuid().ToString("N")));
            try
            {
                var project = new DatabaseProject(folder, "Sales", null, null, SqlDSP.Sql130, "SQL_Latin1_General_CP1_CI_AS");
                var setVars = SetVarStatementFactory.CreateSetVarStatements("Sales", null, project.Settings, false, folder.FullName);
                var file = Path.Combine(folder.FullName, "header.sql");
                using (var tw = new StreamWriter(file))
                {
                    ScriptSectionAppender.WriteScriptPreamble(project, 1, setVars, "3", "Sales", "SQLPROD01", tw);
                    tw.WriteLine(Resources.SqlUnconditionalScriptPrecondition, "SQLPROD01", "Sales");
                    ScriptSectionAppender.WriteFooter(tw);
                }
                var text = File.ReadAllText(file);

                Assert.Contains(":setvar __IsSqlCmdEnabled", text);
                var serverText = Regex.Replace(text, @"^:.*$", "", RegexOptions.Multiline);
                var script = TSqlScriptParser.ParseScript(serverText, SqlDSP.Sql130);
                Assert.Contains("3 (1 to be baselined)", text);
                Assert.True(script.Batches.Count >= 3);
            }
            finally
            {
                folder.Delete(true);
            }
        }

        // The baseline batch is built from three nested resources and must stay one batch that
        // declares the @baselineRequired flag its IF tests.
        [Fact]
        public void BaselineBatchDeclaresTheFlagItTests()
        {
            var batch = BaselineStatementFactory.CreateBaseline(null, false, new DatabaseProjectSettings(), SqlDSP.Sql130);

            var declare = Assert.IsType<DeclareVariableStatement>(batch.Statements.First());
            Assert.Equal("@baselineRequired", declare.Declarations[0].VariableName.Value);
            Assert.IsType<IfStatement>(batch.Statements.Last());
        }

        // Only the first statement of the transaction check is kept, so it must be one IF that
        // holds the whole check.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TransactionCheckIsOneStatement(bool automaticTransactionHandling)
        {
            var resource = automaticTransactionHandling ? Resources.SqlCheckTransactionStateAuto : Resources.SqlCheckTransactionStateCustom;

            var script = TSqlScriptParser.ParseScript(string.Format(resource, @"Migrations\1.0.0\0001_Create_Table.sql"), SqlDSP.Sql130);

            var check = Assert.IsType<IfStatement>(Assert.Single(Assert.Single(script.Batches).Statements));
            Assert.IsType<ReturnStatement>(Assert.IsType<BeginEndBlockStatement>(check.ThenStatement).StatementList.Statements.Last());
        }

        // Section and migration banners share the 120-character comment width of the script.
        [Fact]
        public void ScriptBannersAre120CharactersWide()
        {
            var region = string.Format(Resources.SqlRegionComment, TSqlStringHelpers.PadBoth("INCREMENTAL MIGRATIONS", 34)).Trim();
            var migration = TSqlStringHelpers.PadSqlComment(" BEGIN INCREMENTAL MIGRATION: \"Migrations\\0001_Create.sql\" ");

            Assert.Equal(120, region.Length);
            Assert.Equal(120, migration.Length);
            Assert.StartsWith("--", migration);
        }
    }
}

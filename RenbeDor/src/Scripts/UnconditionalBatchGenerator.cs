/*
 * Wraps one migration's placeholder statement in the batches a deployment script runs around it.
 * These switch to the target database, stop if the migration was already executed, print a start
 * banner and run the placeholder. A final batch then checks transaction state, logs the migration
 * and prints an end banner.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.Properties;
using RenbeDor.TransactSql;
using System.Linq;

namespace RenbeDor.Scripts
{
    static class UnconditionalBatchGenerator
    {
        internal static IList<TSqlBatch> GetUnconditionalBatches(Migration migration, TSqlStatement placeholderStatement,
            string migrationLogSchemaName, string migrationLogTableName, string migrationLogViewName, SqlDSP sqlDsp, bool useSemver, bool canChangeDatabase, bool automaticTransactionHandling)
        {
            
            // Each Insert at 0 prepends, so the list ends up in reverse order of insertion: USE,
            // already-executed check, start banner, placeholder, then the final batch appended
            // last.
            var migrationBatches = new List<TSqlBatch>();
            migrationBatches.Insert(0, TSqlStatementFactory.CreateSingleStatementBatch(placeholderStatement));
            var printMigrationPrefix = $"\r\n\r\n***** EXECUTING MIGRATION \"{migration.SubPath}\", ID: {migration.MigrationId:B} *****";
            var printMigrationPrefixBatch = new TSqlBatch();
            printMigrationPrefixBatch.Statements.Add(TSqlStatementFactory.CreatePrintStatement(printMigrationPrefix));
            migrationBatches.Insert(0, printMigrationPrefixBatch);
            // Runs when the already-executed check matches: a rollback-if statement, a severity 16
            // error naming the script, then a return so the batch stops.
            var migrationRollbackBlockStatements = new StatementList();
            migrationRollbackBlockStatements.Statements.Add(MigrationExpressionFactory.CreateTranRollbackIfStatement());
            migrationRollbackBlockStatements.Statements.Add(
                TSqlStatementFactory.CreateRaiseErrorStatement(
                    string.Format("This script \"{0}\" has already been executed within the \"$(DatabaseName)\" database on this server. Halting deployment.", migration.SubPath), 16,
                    127));
            migrationRollbackBlockStatements.Statements.Add(new ReturnStatement());
            migrationBatches.Insert(0,
                TSqlStatementFactory.CreateSingleStatementBatch(
                    MigrationExpressionFactory.CreateMigrationAlreadyExecutedIfStatement(migration.MigrationType, migration.MigrationId, migration.Checksum, migrationRollbackBlockStatements, migrationLogSchemaName, migrationLogViewName, false)));

            // $(DatabaseName) is a SQLCMD variable resolved when the script runs, so the same text
            // serves any target database.
            migrationBatches.Insert(0, TSqlStatementFactory.CreateSingleStatementBatch(TSqlStatementFactory.CreateUseStatement("$(DatabaseName)", canChangeDatabase)));

            var printMigrationPostfix = $"***** FINISHED EXECUTING MIGRATION \"{migration.SubPath}\", ID: {migration.MigrationId:B} *****" + "\r\n";
            var finallyBatch = new TSqlBatch();


            //check transaction state and append log statement
            var checkTransactionStateScript = automaticTransactionHandling
                ? Resources.SqlCheckTransactionStateAuto
                : Resources.SqlCheckTransactionStateCustom;
            finallyBatch.Statements.Add(
                TSqlScriptParser.ParseScript(
                    string.Format(
                        checkTransactionStateScript,
                        migration.SubPath),
                    sqlDsp, "TempFile.sql").Batches.First().Statements.First());
            finallyBatch.Statements.Add(
              migration.CreateMigrationLogInsertStatement(
                    migrationLogSchemaName,
                    migrationLogTableName,
                    sqlDsp,
                    useSemver,
                    true,
                    null,
                    false));

            finallyBatch.Statements.Add(TSqlStatementFactory.CreatePrintStatement(printMigrationPostfix));
            migrationBatches.Add(finallyBatch);
            return migrationBatches;
        }
    }
}

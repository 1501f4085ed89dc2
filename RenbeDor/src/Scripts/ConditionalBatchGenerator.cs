/*
 * Turns a migration's parsed batches into a list in which the migration's content runs inside IF
 * statements built by MigrationExpressionFactory.CreateMigrationNotExecutedIfStatement. Each batch
 * that holds more than USE and SET statements is rendered to literal SQL and wrapped in a dynamic
 * EXECUTE, which is then placed inside one of these IF statements. The list is then framed. At the
 * front go a USE $(DatabaseName) batch and a start message. At the end go a finish message and a
 * migration-log insert, and each of these framing messages and the insert is wrapped in the same
 * kind of IF.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.TransactSql;

namespace RenbeDor.Scripts
{
    static class ConditionalBatchGenerator
    {
        /// <summary>
        /// Returns the batches in this order: USE, start message, the migration's own batches,
        /// finish message, log insert.
        /// </summary>
        internal static IList<TSqlBatch> GetConditionalBatches(
            Migration migration,
            string migrationLogSchemaName,
            string migrationLogTableName,
            string migrationLogViewName,
            SqlDSP sqlDsp,
            bool useSemver,
            bool canChangeDatabase)
        {
            // Get the batches within the migration.
            var batchList = migration.MigrationScript.Batches.ToList();

            // The batches in batchList are the same objects as in migration.MigrationScript, so
            // clearing and refilling their statements also changes that script.
            foreach (var batch in batchList)
            {
                // No need to try to flatten if the batch only consists of
                // ALTER_SET_OPTION_STATEMENTS and USE_STATEMENTS, since they
                // can't contain the batch delimiter.
                var containsOnlySetOptionsOrUseStatements = 
                              batch.Statements.OfType<UseStatement>().Count() + 
                              batch.Statements.OfType<PredicateSetStatement>().Count() == batch.Statements.Count;

                // An empty batch counts as matching here (0 + 0 == 0), so it is skipped and left
                // as it is.
                if (containsOnlySetOptionsOrUseStatements)
                    continue;

                var batchToExec = _mergeBatchIntoExecuteStatement(batch);
                // The statements are cleared only after they have been flattened into batchToExec.
                // The batch is then refilled with a single IF statement that wraps the EXECUTE.
                batch.Statements.Clear();

                if (batchToExec != null)
                {
                    batch.Statements.Add(MigrationExpressionFactory.CreateMigrationNotExecutedIfStatement(
                        migration.MigrationType,
                        migration.MigrationId,
                        migration.MigrationFile.Name,
                        migration.Condition,
                        migration.ConditionSql,
                        sqlDsp,
                        migration.Checksum,
                        batchToExec.CreateStatementList(),
                        migrationLogSchemaName,
                        migrationLogViewName,
                        false));
                }
            }

            string printMessage = string.Format(
                "\r\n\r\n***** EXECUTING MIGRATION \"{0}\", ID: {1} *****",
                migration.SubPath,
                migration.MigrationId.ToString("B"));

            // Create a small stmt sequence to log the migration executing
            var beforeStatement = new StatementList();
            beforeStatement.Statements.Add(TSqlStatementFactory.CreatePrintStatement(printMessage));

            // Inserted at index 0 and then pushed down by the USE batch inserted next, so the
            // start message ends up second in the list, after the database switch.
            batchList.Insert(0, TSqlStatementFactory.CreateSingleStatementBatch(
                MigrationExpressionFactory.CreateMigrationNotExecutedIfStatement(
                    migration.MigrationType,
                    migration.MigrationId,
                    migration.MigrationFile.Name,
                    migration.Condition,
                    migration.ConditionSql,
                    migration.SqlDsp,
                    migration.Checksum,
                    beforeStatement,
                    migrationLogSchemaName,
                    migrationLogViewName,
                    true)));

            // Inserted last at index 0, so USE $(DatabaseName) becomes the first batch and every
            // later batch runs against that database.
            batchList.Insert(0, TSqlStatementFactory.CreateSingleStatementBatch(
                TSqlStatementFactory.CreateUseStatement("$(DatabaseName)", canChangeDatabase)));

            string printMessage2 = string.Format(
                "***** FINISHED EXECUTING MIGRATION \"{0}\", ID: {1} *****\r\n",
                migration.SubPath,
                migration.MigrationId.ToString("B"));

            // Now add the logging after the DB adjustment batch (which is currently the last TSqlBatch)
            batchList.Add(TSqlStatementFactory.CreateSingleStatementBatch(
                MigrationExpressionFactory.CreateMigrationNotExecutedIfStatement(
                    migration.MigrationType,
                    migration.MigrationId,
                    migration.MigrationFile.Name,
                    migration.Condition,
                    migration.ConditionSql,
                    sqlDsp,
                    migration.Checksum,
                    TSqlStatementFactory.CreateStatementList(TSqlStatementFactory.CreatePrintStatement(printMessage2)),
                    migrationLogSchemaName,
                    migrationLogViewName,
                    false)));

            // The log insert is built by the migration itself and wrapped in the same kind of IF,
            // using a shorter overload of CreateMigrationNotExecutedIfStatement.
            batchList.Add(TSqlStatementFactory.CreateSingleStatementBatch(
                MigrationExpressionFactory.CreateMigrationNotExecutedIfStatement(
                    migration.MigrationType,
                    migration.MigrationId,
                    migration.Checksum,
                    migration.CreateMigrationLogInsertStatement(
                        migrationLogSchemaName,
                        migrationLogTableName,
                        sqlDsp,
                        useSemver,
                        true,
                        migration.Condition,
                        false)
                        .CreateStatementList(),
                    migrationLogSchemaName,
                    migrationLogViewName)));

            return batchList;
        }

        /// <summary>
        /// Returns null for a batch with no statements. Otherwise it returns EXEC of one string
        /// literal that holds the whole batch rendered as SQL.
        /// </summary>
        private static ExecuteStatement _mergeBatchIntoExecuteStatement(TSqlBatch ts)
        {
            if (ts.Statements.Count != 0)
            {
                var executeStatement = new ExecuteStatement();
                
                var executableStringList = new ExecutableStringList();
                executableStringList.Strings.Add(TSqlStatementFactory.CreateStringLiteral(_flattenBatchToString(ts)));

                executeStatement.ExecuteSpecification = new ExecuteSpecification();
                executeStatement.ExecuteSpecification.ExecutableEntity = executableStringList;

                return executeStatement;
            }

            return null;
        }

        /// <summary>
        /// Appends each statement's literal SQL in order, with nothing added between statements, so
        /// any separator must come from the converter's output.
        /// </summary>
        private static string _flattenBatchToString(TSqlBatch ts)
        { 
            var sb = new System.Text.StringBuilder();
            foreach (var statement in ts.Statements)
            {
                sb.Append(StatementToLiteralSqlConvertor.GetLiteralSqlForStatement(statement));
            }

            return sb.ToString();
        }
    }
}

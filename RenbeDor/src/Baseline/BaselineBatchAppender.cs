/*
 * Builds one T-SQL batch that records every given baseline migration as already deployed, without
 * first checking whether the target database needs a baseline at all. For each migration, in list
 * order, it appends three things. First comes a guard that runs the statement from
 * CreateTranRollbackIfStatement, raises an error and returns if the log view already shows that
 * migration. Then comes a print line, and then the insert into the migration log. Log schema,
 * table and view names and the semver flag come from the settings, and markAsImported is passed
 * straight to each insert.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Migrations;
using RenbeDor.Entities;
using RenbeDor.TransactSql;

namespace RenbeDor.Baseline
{   
    // creates a baseline batch without doing any conditional DB check if deployment is needed
    internal static class BaselineBatchAppender
    {
        public static TSqlBatch CreateBaselineBatch(IList<Migration> baselineMigrationList, 
            SqlDSP sqlDsp, DatabaseProjectSettings settings, bool markAsImported)
        {
            // The empty collection initializer adds nothing, so the batch starts with no
            // statements; an empty migration list returns it empty.
            var baselineBatch = new TSqlBatch
                {
                    Statements = {}                   
                };

            foreach (Migration migration in baselineMigrationList)
            {
                var baselineStatement = TSqlStatementFactory.CreatePrintStatement("----- baselined: " + migration.SubPath + " (marked as deployed) -----");
                // The print statement is built per migration so its text names that migration's
                // SubPath.
                _addBaselineStatements(migration, baselineBatch.Statements, baselineStatement, settings.MigrationLogSchemaName,
                                              settings.MigrationLogTableName, settings.MigrationLogViewName, sqlDsp, settings.DeployOnceUseSemver, markAsImported);
            }
            return baselineBatch;
        }

        private static void _addBaselineStatements(Migration migration, IList<TSqlStatement> statementList,
            TSqlStatement baselineStatement, string migrationLogSchemaName, string migrationLogTableName, string migrationLogViewName, SqlDSP sqlDsp, bool useSemver, bool markAsImported)
        {
            // These three statements run only when the migration is already logged; the error is
            // raised before the return so the message reaches the caller before the batch stops.
            var onceMigrationAlreadyExecutedStatementList = new StatementList();

            onceMigrationAlreadyExecutedStatementList.Statements.Add(MigrationExpressionFactory.CreateTranRollbackIfStatement());
            // $(DatabaseName) is left in the text as a sqlcmd variable so it is filled in when the
            // script runs; severity 16 marks it as an error.
            onceMigrationAlreadyExecutedStatementList.Statements.Add(TSqlStatementFactory.CreateRaiseErrorStatement(
                string.Format("This script \"{0}\" has already been baselined within the \"$(DatabaseName)\" database on this server. Halting deployment.", migration.SubPath),
                16, 127));

            onceMigrationAlreadyExecutedStatementList.Statements.Add(new ReturnStatement());

            // The guard is added before the insert, so running the batch a second time halts
            // before writing a duplicate log row.
            statementList.Add(MigrationExpressionFactory.CreateMigrationAlreadyExecutedIfStatement(
                migration.MigrationType, migration.MigrationId, migration.Checksum, onceMigrationAlreadyExecutedStatementList, migrationLogSchemaName, migrationLogViewName, true));

            statementList.Add(baselineStatement);

            statementList.Add(migration.CreateMigrationLogInsertStatement(migrationLogSchemaName, migrationLogTableName, sqlDsp, useSemver, false, null, markAsImported));
        }
    }
}

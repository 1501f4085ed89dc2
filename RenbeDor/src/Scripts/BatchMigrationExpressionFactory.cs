/*
 * Builds small standalone T-SQL batches as ScriptDom objects: one that sets session options, one
 * that opens a transaction, one that commits it, and one that switches NOEXEC on or off. Each
 * method returns a new TSqlBatch, and the order in which statements are added is the order in
 * which they will be scripted. Nothing is shared between calls, so callers decide where each batch
 * goes in the deployment.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.TransactSql;

namespace RenbeDor.Scripts
{
    public static class BatchMigrationExpressionFactory
    {
        public static TSqlBatch CreateBeginTransactionSqlBatch()
        {
            var sil = new SetTransactionIsolationLevelStatement {Level = IsolationLevel.ReadCommitted};
            var bts = new BeginTransactionStatement();
            var xa = new PredicateSetStatement {Options = SetOptions.XactAbort, IsOn = true};

            var preScript = new TSqlBatch();
            preScript.Statements.Add(TSqlStatementFactory.CreatePrintStatement("# Beginning transaction"));
            preScript.Statements.Add(sil);
            // SET XACT_ABORT ON is placed before BEGIN TRANSACTION so that a run-time error in any
            // later statement aborts the batch and rolls back the whole open transaction.
            preScript.Statements.Add(xa);
            preScript.Statements.Add(bts);
            return preScript;
        }

        public static TSqlBatch CreateSetPredicateSqlBatch()
        {
            // These OFF values and the ON group below match the session settings SQL Server
            // requires when working with indexed views and with indexes on computed columns. The
            // OFF statement is added first, then the ON statement.
            var setOptionsOff = new PredicateSetStatement {Options = SetOptions.ImplicitTransactions | SetOptions.NumericRoundAbort, IsOn = false};

            var setOptionsOn = new PredicateSetStatement
                {
                    Options = SetOptions.AnsiNulls |
                                SetOptions.AnsiPadding |
                                SetOptions.AnsiWarnings |
                                SetOptions.ArithAbort |
                                SetOptions.ConcatNullYieldsNull |
                                SetOptions.QuotedIdentifier |
                                SetOptions.NoCount,
                    IsOn = true
                };

            var preScript = new TSqlBatch();
            preScript.Statements.Add(setOptionsOff);
            preScript.Statements.Add(setOptionsOn);

            return preScript;
        }

        public static TSqlBatch CreateCommitTransactionSqlBatch()
        {
            var commit = new CommitTransactionStatement();

            var commitScript = new TSqlBatch();
            commitScript.Statements.Add(TSqlStatementFactory.CreatePrintStatement("# Committing transaction"));
            commitScript.Statements.Add(commit);
            return commitScript;
        }

        public static TSqlBatch CreateNoExecSqlBatch(bool isOn)
        {
            // With isOn true, SQL Server compiles later statements but does not run them until
            // another batch sets NOEXEC off again.
            var noExec = new PredicateSetStatement { Options = SetOptions.NoExec, IsOn = isOn};

            var script = new TSqlBatch();

            script.Statements.Add(noExec);

            return script;
        }
    }
}

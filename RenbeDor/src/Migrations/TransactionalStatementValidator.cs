/*
 * Rejects migration scripts that manage transactions themselves. It scans the parsed ScriptDom
 * batches for SET XACT_ABORT and for BEGIN, COMMIT or ROLLBACK TRANSACTION. With an MSBuild
 * logger, each violation is logged as an error and the method returns normally; without a logger,
 * the first violation found is thrown as an Exception.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace RenbeDor.Migrations
{
    public static class TransactionalStatementValidator
    {
        public static void ValidateTransactionalStatements(TSqlScript script, FileInfo migrationScript,
            TaskLoggingHelper logger)
        {
            // HasFlag matches XACT_ABORT even when it is combined with other options in one SET
            // statement. IsOn is not checked, so SET XACT_ABORT OFF is rejected too.
            if (script.Batches.Any(c => c.Statements.Where(y => y is PredicateSetStatement).Cast<PredicateSetStatement>().Any(x => x.Options.HasFlag(SetOptions.XactAbort))))
            {
                Exception exception =
                    new Exception(
                        $"Error while parsing script '{migrationScript.Name}'. " +
                        "Usage of SET XACT_ABORT predicate statement is only permitted " +
                        "when handling transactions manually within your script " +
                        "(<Migration ID=\"(guid)\" TransactionHandling=\"Custom\" />)."
                        );

                // Logging does not return, so with a logger the transaction check below still runs
                // and both errors can be reported for one script; without a logger, the throw
                // stops here.
                if (logger != null)
                {
                    logger.LogErrorFromException(exception);
                }
                else
                {
                    throw exception;
                }
            }

            // Only each batch's top-level statements are inspected. A transaction statement nested
            // inside a TRY/CATCH block sits in that block's own statement list, so it passes.
            if (script.Batches.Any(c => c.Statements.Any(y =>
                y is BeginTransactionStatement ||
                y is CommitTransactionStatement ||
                y is RollbackTransactionStatement)))
            {
                Exception exception =
                    new Exception(
                        $"Error while parsing script '{migrationScript.Name}'. " +
                        "Usage of Transaction statements is only permitted within a TRY/CATCH block, " +
                        "or when handling transactions manually within your script " +
                        "(<Migration ID=\"(guid)\" TransactionHandling=\"Custom\" />)."
                        );

                if (logger != null)
                {
                    logger.LogErrorFromException(exception);
                    return;
                }
                throw exception;
            }
        }
    }
}

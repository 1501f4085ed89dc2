/*
 * Gathers ScriptDom batches from successive migrations into one list and inserts begin and commit
 * transaction batches between them. Build commits any open transaction, returns the list and
 * resets the builder for reuse.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System.Collections.Generic;

namespace RenbeDor.Scripts
{
    public class TransactionalScriptBuilder
    {
        private bool _openTransaction;
        private IList<TSqlBatch> _batches = new List<TSqlBatch>();
        public TransactionalScriptBuilder()
        {
            _resetBuilder();
        }

        public bool OneTransactionPerMigration { get; set; }

        public void AddBatches(IList<TSqlBatch> batches, bool allowTransactions)
        {
            // Every call first adds the set-predicate batch. An open transaction is committed if
            // this migration forbids transactions, or committed and reopened in one-per-migration
            // mode. With none open and transactions allowed, one is begun. Otherwise the current
            // state carries on.
            _batches.Add(BatchMigrationExpressionFactory.CreateSetPredicateSqlBatch());
            if (_openTransaction && !allowTransactions)
            {
                _batches.Add(BatchMigrationExpressionFactory.CreateCommitTransactionSqlBatch());
                _openTransaction = false;
            }
            else if (_openTransaction && OneTransactionPerMigration)
            {
                _batches.Add(BatchMigrationExpressionFactory.CreateCommitTransactionSqlBatch());
                _batches.Add(BatchMigrationExpressionFactory.CreateBeginTransactionSqlBatch());
            }
            else if (!_openTransaction & allowTransactions)
            {
                _batches.Add(BatchMigrationExpressionFactory.CreateBeginTransactionSqlBatch());
                _openTransaction = true;
            }

            foreach (var batch in batches)
            {
                _batches.Add(batch);
            }
        }

        public IEnumerable<TSqlBatch> Build()
        {
            if (_openTransaction)
            {
                _batches.Add(BatchMigrationExpressionFactory.CreateCommitTransactionSqlBatch());
            }
            var newBatches = _batches;

            _resetBuilder();

            return newBatches;
        }

        private void _resetBuilder()
        {
            _batches = new List<TSqlBatch>();
            _openTransaction = false;
        }
    }
}

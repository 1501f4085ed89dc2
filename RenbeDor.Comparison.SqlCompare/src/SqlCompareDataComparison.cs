/*
 * Adapts an engine data-comparison session to the IDataComparison interface. Options, table
 * differences and the comparison call all pass through SqlCompareConvert, so callers work only
 * with interface types. Status events from the session are raised again with this wrapper as the
 * sender.
 */
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.SQLDataCompare.Engine;
using System;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDataComparison : IDataComparison
    {
        public SqlCompareDataComparison(ComparisonSession comparison)
        {
            Comparison = comparison;
            // The handler is attached once, in the constructor. Because of the null-conditional
            // invoke, progress reports are dropped when nothing is subscribed to Status.
            Comparison.Status += (sender, e) => Status?.Invoke(this, new StatusEventArgs(e.Message, e.Percentage));
        }

        public event StatusEventHandler Status;

        internal ComparisonSession Comparison { get; }

        public IDataComparisonOptions Options 
        { 
            get => SqlCompareConvert.FromDataOptions(Comparison.Options);
            set => Comparison.Options = SqlCompareConvert.ToDataOptions(value);
        }

        public IDatabaseDataDifferences TableDifferences => SqlCompareConvert.FromDataDifferences(Comparison.TableDifferences);

        public void CompareDatabases(IDatabase source, IDatabase target, ITableMappings mappings)
        {
            Comparison.CompareDatabases(SqlCompareConvert.ToDatabase(source), SqlCompareConvert.ToDatabase(target), SqlCompareConvert.ToMappings(mappings));
        }
    }
}

/*
 * Wraps one engine table difference. Its summary and mapping are converted on each access, and its
 * synchronization setting is exposed as a single flag.
 */
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDataDifference : IDatabaseDataDifference
    {
        public SqlCompareDataDifference(TableDifference difference)
        {
            Difference = difference;
        }

        private TableDifference Difference { get; }

        public string Name => Difference.Name;

        public bool NeedsSynchronization
        {
            // Any setting other than None reads as true. Writing true always stores All, so a
            // partial setting that is read and written back becomes All.
            get => Difference.SqlSynchronization != SqlSynchronization.None;
            set => Difference.SqlSynchronization = value ? SqlSynchronization.All : SqlSynchronization.None;
        }

        public IDatabaseDataDifferencesSummary DifferencesSummary => SqlCompareConvert.FromDataDifferencesSummary(Difference.DifferencesSummary);

        public ITableMapping TableMapping => SqlCompareConvert.FromMapping(Difference.TableMapping);
    }
}

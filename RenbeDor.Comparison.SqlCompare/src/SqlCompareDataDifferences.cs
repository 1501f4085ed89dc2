/*
 * Exposes an engine table-differences collection as an enumerable of wrapped differences.
 */
using ZalriLio.SQLDataCompare.Engine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDataDifferences : IDatabaseDataDifferences
    {
        public SqlCompareDataDifferences(TableDifferences differences)
        {
            Differences = differences;
        }

        private TableDifferences Differences { get; }

        /// <summary>
        /// Each enumeration projects the engine collection again through
        /// SqlCompareConvert.FromDataDifference, so new wrappers are created on every pass.
        /// </summary>
        public IEnumerator<IDatabaseDataDifference> GetEnumerator() => Differences.Select(SqlCompareConvert.FromDataDifference).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

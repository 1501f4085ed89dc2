/*
 * Exposes an engine schema-differences collection as an enumerable of wrapped differences, along
 * with the two databases that were compared.
 */
using ZalriLio.SQLCompare.Engine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDifferences : IDatabaseDifferences
    {
        public SqlCompareDifferences(Differences differences)
        {
            Differences = differences;
        }

        internal Differences Differences { get; }

        /// <summary>
        /// Each enumeration wraps the engine items anew through SqlCompareConvert.FromDifference.
        /// </summary>
        public IEnumerator<IDatabaseDifference> GetEnumerator() => 
            Differences.Select(SqlCompareConvert.FromDifference).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Both databases are converted on each access rather than cached.
        /// </summary>
        public IDatabase Database1 => SqlCompareConvert.FromDatabase(Differences.Database1);
        public IDatabase Database2 => SqlCompareConvert.FromDatabase(Differences.Database2);
    }
}

/*
 * Forwards difference counts from an engine summary, translating the requested difference type
 * through SqlCompareConvert.
 */
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDataDifferenceSummary : IDatabaseDataDifferencesSummary
    {
        public SqlCompareDataDifferenceSummary(DifferencesSummary summary)
        {
            Summary = summary;
        }

        private DifferencesSummary Summary { get; }

        public int DifferenceCount(DatabaseDataDifferenceType type)
        {
            return Summary.DifferenceCount(SqlCompareConvert.ToDataDifferenceType(type));
        }

        /// <summary>
        /// This overload returns the engine's total count without translating any type.
        /// </summary>
        public int DifferenceCount()
        {
            return Summary.DifferenceCount();
        }
    }
}

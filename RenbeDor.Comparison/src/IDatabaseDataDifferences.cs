/*
 * An enumerable set of database data differences with no members of its own.
 */
using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    public interface IDatabaseDataDifferences : IEnumerable<IDatabaseDataDifference>
    {
    }
}

/*
 * An enumerable set of tables that adds no members of its own.
 */
using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    public interface ITables : IEnumerable<ITable>
    {
    }
}

/*
 * A database object that is a table, enumerating its fields.
 */
using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    public interface ITable : IDatabaseObject
    {
        IEnumerable<IField> Fields { get; }
    }
}

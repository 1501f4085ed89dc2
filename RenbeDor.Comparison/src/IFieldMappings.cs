/*
 * An enumerable set of field mappings that adds no members of its own.
 */
using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    public interface IFieldMappings : IEnumerable<IFieldMapping>
    {
    }
}

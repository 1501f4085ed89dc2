using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    /// <summary>
    /// Set Options first, since CreateMappings uses their MappingOptions; call CreateMappings
    /// before enumerating the mappings.
    /// </summary>
    public interface ITableMappings : IEnumerable<ITableMapping>
    {
        /// <summary>
        /// Options dictating how mappings are created.
        /// </summary>
        IDataComparisonOptions Options { get; set; }

        /// <summary>
        /// Create a mapping of <see cref="ITableMapping"/> objects.
        /// </summary>
        /// <param name="source">
        /// Source tables.
        /// </param>
        /// <param name="target">
        /// Target tables. 
        /// </param>
        void CreateMappings(ITables source, ITables target);
    }
}

using System;
using System.Linq;
using RenbeDor.Comparison;

namespace RenbeDor.PendingChanges
{
    /// <summary>
    /// Lookup helpers over a differences collection, matching objects by type name and name
    /// regardless of case.
    /// </summary>
    internal static class DifferencesExtensions
    {
        /// <summary>
        /// Finds the diff, if it exists, matching the provided syntax qualified object name and type string
        /// </summary>
        /// <param name="differences">Collection of differences</param>
        /// <param name="objectType">ObjectType.ToString() value</param>
        /// <param name="sqlQualifiedObjectName">Typically the second property of structureChange.QualifiedName()</param>
        internal static IDatabaseDifference FindMatchingObject(this IDatabaseDifferences differences, string objectType,
            string sqlQualifiedObjectName)
        {
            // SingleOrDefault gives null when nothing matches and throws if more than one
            // difference has the same type and name. The type is compared as
            // ObjectType.ToString(), for example "Table".
            return differences.SingleOrDefault(
                    dbObject => dbObject.ObjectType
                                        .ToString()
                                        .Equals(objectType, StringComparison.InvariantCultureIgnoreCase)
                                &&
                                dbObject.Name.Equals(sqlQualifiedObjectName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

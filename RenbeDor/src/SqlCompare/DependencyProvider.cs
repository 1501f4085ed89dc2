/*
 * Resolves the database's depends-on pairs of integer ids into pairs of objects. The caller's
 * top-level id map is merged with a lower-level map that sends each column default-constraint id
 * to the table owning the column. Any pair with an id missing from the merged map is dropped, and
 * the rest are grouped by the object of the pair's key.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;

namespace RenbeDor.SqlCompare
{
    public static class DependencyProvider
    {
        public static ILookup<IDatabaseObject, IDatabaseObject> GetDependsOnRelationships(IDatabase database, IEnumerable<KeyValuePair<int, IDatabaseObject>> topLevelObjectMap)
        {
            IDictionary<int, IDatabaseObject> lowerLevelObjectMap = _getLowerLevelObjectMap(database);

            // ToDictionary throws ArgumentException if an id appears in both maps or twice in the
            // top-level map.
            Dictionary<int, IDatabaseObject> completeMap = topLevelObjectMap.Concat(lowerLevelObjectMap).ToDictionary(o => o.Key, o => o.Value);

            // Both filters must pass before ToLookup indexes completeMap, otherwise an unmapped id
            // would throw KeyNotFoundException.
            return database.GetDependsOnRelationships()
                .Where(pair => completeMap.ContainsKey(pair.Key))
                .Where(pair => completeMap.ContainsKey(pair.Value))
                .ToLookup(pair => completeMap[pair.Key], pair => completeMap[pair.Value]);
        }

        private static IDictionary<int, IDatabaseObject> _getLowerLevelObjectMap(IDatabase database)
        {
            var objectMap = new Dictionary<int, IDatabaseObject>();

            // Columns with default constraints
            foreach (ITable table in database.Tables)
                foreach (IField column in table.Fields)
                    if (column.DriDefaultId != 0 && !objectMap.ContainsKey(column.DriDefaultId))
                        objectMap.Add(column.DriDefaultId, table);

            return objectMap;
        }
    }
}

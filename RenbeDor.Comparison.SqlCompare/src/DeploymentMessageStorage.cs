/*
 * Indexes deployment message texts by the database object each message concerns, so callers can
 * look up every text for one object. The index is built on the first lookup from the sequence
 * given to the constructor, and later lookups reuse it.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Shared.ComparisonInterfaces.Deployment;
using ZalriLio.Shared.ComparisonInterfaces.TSql;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class DeploymentMessageStorage
    {
        /// <summary>
        /// Deferring the build means a storage that is never queried never enumerates its messages;
        /// Lazy's default mode also builds the map once when first read from several threads.
        /// </summary>
        private readonly System.Lazy<Dictionary<ITSqlObject, IEnumerable<string>>> _map;

        public DeploymentMessageStorage(IEnumerable<IDeploymentMessage> messages)
        {
            _map = new System.Lazy<Dictionary<ITSqlObject, IEnumerable<string>>>(() =>
            {
                return BuildTSqlObjectToMessagesMap(messages);
            });
        }

        public IEnumerable<string> GetMessagesFor(IDatabaseObject databaseObject)
        {
            IEnumerable<string> value = null;
            if (databaseObject != null)
            {
                // A non-null argument that does not implement ITSqlObject makes this cast throw.
                _map.Value.TryGetValue((ITSqlObject) databaseObject, out value);
            }

            // A null argument or an object with no messages yields an empty sequence, never null.
            return value ?? Enumerable.Empty<string>();
        }

        private static Dictionary<ITSqlObject, IEnumerable<string>> BuildTSqlObjectToMessagesMap(IEnumerable<IDeploymentMessage> messages)
        {
            // Messages with no database object are dropped, the rest are grouped by object, and
            // each group's key is converted by FromOptionalTSqlObject. The value is a deferred
            // projection of the group to message texts.
            return messages
                .Where(message => message.DatabaseObject != null)
                .GroupBy(message => message.DatabaseObject)
                .ToDictionary(grouping => SqlCompareConvert.FromOptionalTSqlObject(grouping.Key),
                              grouping => grouping.Select(message => message.Text));
        }
    }
}

/*
 * Adapts an engine work object to the comparison interface, converting arguments and results
 * through SqlCompareConvert in both directions. Each BuildFromDifferences overload hands the
 * converted differences to the work object and then replaces two message indexes, one built from
 * its messages and one from its warnings. The per-object lookups read those indexes, so they need
 * a build to have run first, since the index fields are null until then. The class also lists
 * programmable objects' script files in dependency order and flattens warnings and messages into
 * log lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Deployment;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareComparison : IComparison
    {
        public SqlCompareComparison(IWork work)
        {
            Work = work;
        }

        private IWork Work { get; }

        /// <summary>
        /// Converted again on every read rather than cached.
        /// </summary>
        public IExecutionBlock ExecutionBlock => SqlCompareConvert.FromExecutionBlock(Work.ExecutionBlock);

        public IScriptSynchronizationActions ScriptSynchronizationActions =>
            SqlCompareConvert.FromScriptSynchronizationActions(Work.ScriptSynchronizationActions);

        public void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options, bool runOnTwo)
        {
            Work.BuildFromDifferences(SqlCompareConvert.ToDifferences(differences),
                                      SqlCompareConvert.ToOptions(options), runOnTwo);
            // New storages discard any index built from a previous build's results.
            ResetMessageStorages();
        }

        public void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options)
        {
            // Defaults runOnTwo to true.
            BuildFromDifferences(differences, options, true);
        }

        /// <summary>
        /// Each enumeration wraps the engine messages in fresh SqlCompareMessage objects.
        /// </summary>
        public IEnumerable<IComparisonMessage> Messages => Work.Messages.Select(message => new SqlCompareMessage(message));

        public IEnumerable<IComparisonMessage> Warnings => Work.Warnings.Select(message => new SqlCompareMessage(message));

        public void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options, bool runOnTwo,
                                         IScriptDatabaseInformation info)
        {
            Work.BuildFromDifferences(SqlCompareConvert.ToDifferences(differences),
                                      SqlCompareConvert.ToOptions(options), runOnTwo,
                                      SqlCompareConvert.ToScriptDatabaseInformation(info));
            ResetMessageStorages();
        }

        public IList<FileInfo> GetProgrammableObjectDeploymentOrder(IDatabase database)
        {
            var db = SqlCompareConvert.ToDatabase(database);
            // Collects every id on either end of a dependency edge; for edges 3→7 and 7→9 the set
            // is {3, 7, 9}.
            var objectIdsInDependencyTree = new HashSet<int>(
                db.DependenciesBuilder.SelectMany(dep => new[] {dep.Key, dep.Value}));

            // Objects with no dependency edge are not in the set, so they are left out of the
            // returned list.
            var programmableObjectsById = database.GetObjectMap()
                .Where(obj => objectIdsInDependencyTree.Contains(obj.Key))
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            var sortedObjectIds = db.DependenciesGraph.SortByDependency(programmableObjectsById.Keys);

            var programmableObjectsInDeployOrder = new List<FileInfo>();
            foreach (var objectId in sortedObjectIds)
            {
                // Each object kept must be a SqlCompareObject whose SqlObject is a
                // ScriptableDatabaseObject, or this cast throws.
                var programmableObject = (ScriptableDatabaseObject) ((SqlCompareObject) programmableObjectsById[objectId]).SqlObject;
                programmableObjectsInDeployOrder.Add(programmableObject.ScriptSource.FileInfo);
            }

            return programmableObjectsInDeployOrder;
        }

        public IEnumerable<string> GetMessagesFor(IDatabaseObject databaseObject)
        {
            // Null until a BuildFromDifferences call has run.
            return _messageStorage.GetMessagesFor(databaseObject);
        }

        public IEnumerable<string> GetWarningsFor(IDatabaseObject databaseObject)
        {
            return _warningStorage.GetMessagesFor(databaseObject);
        }

        public IEnumerable<string> GetLog()
        {
            // Warnings come before messages, and Work is only read once the caller starts
            // enumerating.
            foreach (var message in Work.Warnings)
            {
                yield return FormatLog(message);
            }
            foreach (var message in Work.Messages)
            {
                yield return FormatLog(message);
            }
        }

        private static string FormatLog(ZalriLio.Shared.ComparisonInterfaces.Deployment.IDeploymentMessage message)
        {
            // An object-less message gets an empty name, which leaves two spaces between the type
            // id and the dash.
            var objectName = message.DatabaseObject != null ? message.DatabaseObject.QualifiedName : string.Empty;

            return $"{message.WarningSeverity}: {message.MessageTypeID} {objectName} - {message.Text}";
        }

        private void ResetMessageStorages()
        {
            _messageStorage = new DeploymentMessageStorage(Work.Messages);
            _warningStorage = new DeploymentMessageStorage(Work.Warnings);
        }

        /// <summary>
        /// Both are assigned only by ResetMessageStorages.
        /// </summary>
        private DeploymentMessageStorage _messageStorage;
        private DeploymentMessageStorage _warningStorage;
    }
}

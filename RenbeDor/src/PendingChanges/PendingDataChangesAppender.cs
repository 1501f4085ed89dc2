using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenbeDor.Comparison;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    /// <summary>
    /// Static class to add pending data changes
    /// </summary>
    public static class PendingDataChangesAppender
    {
        /// <summary>
        /// Compares the pending structure changes to data comparison results, by analysing all tables to identify
        /// those with data changes. All tables with a structure change should be listed along with a table data
        /// change summary containing the number of rows affected.
        /// </summary>
        /// <param name="pendingChanges">List of pending changes</param>
        /// <param name="sourceVsShadow">Data Comparison results</param>
        /// <param name="source">Indicator of the expected data comparison row change source</param>
        /// <param name="excludedObjectList">A collection with the excluded database objects</param>
        /// <param name="pendingChangesReference">Pending changes collection for objects to compare</param>
        public static void PopulatePendingDataList(IList<PendingChange> pendingChanges,
            IDataComparison sourceVsShadow, ChangeTarget source, ChangeTarget destination,
            List<DatabaseObjectRef> excludedObjectList, string sourceConnectionString = null, IList<PendingChange> pendingChangesReference = null)
        {
            // With no reference list given, the table changes are looked up in the list being
            // appended to.
            if (pendingChangesReference == null)
                pendingChangesReference = pendingChanges;

            // Only tables with at least one data difference are used. They are joined to table
            // changes by bracketed name, ignoring case, for example "[dbo].[Orders]". A table that
            // matches two changes gives two entries.
            var allDifferences = from s in sourceVsShadow.TableDifferences.Where(x => x.DifferencesSummary.DifferenceCount() != 0).ToList()
                from p in pendingChangesReference.Where(x => x.ObjectType == DatabaseObjectType.Table.ToString()).ToList()
                where s.Name.Equals(p.SqlQualifiedObjectName, StringComparison.InvariantCultureIgnoreCase)
                select new { PendingDataDifference = s, PendingStructureChange = p };

            // The join is fully read before anything is added, because pendingChangesReference may
            // be the same list as pendingChanges.
            var toAdd = allDifferences.ToList();
            if (toAdd.Count > 0)
            {
                foreach (var difference in toAdd)
                {
                    IDatabaseDataDifferencesSummary summary = difference.PendingDataDifference.DifferencesSummary;

                    int countInserted = summary.DifferenceCount(DatabaseDataDifferenceType.In1);
                    int countUpdated = summary.DifferenceCount(DatabaseDataDifferenceType.Different);
                    int countDeleted = summary.DifferenceCount(DatabaseDataDifferenceType.In2);
                    int countRemainsSame = summary.DifferenceCount(DatabaseDataDifferenceType.Same);

                    // Zero counts are left out. For example, 3 inserted and 2 updated gives two
                    // lines, "inserted: 3" then "updated: 2". Trim removes the final line break.
                    var sb = new StringBuilder();
                    if (countInserted != 0)
                        sb.AppendLine(string.Format("• Row(s) inserted: {0}", countInserted));
                    if (countDeleted != 0)
                        sb.AppendLine(string.Format("• Row(s) deleted: {0}", countDeleted));
                    if (countUpdated != 0)
                        sb.AppendLine(string.Format("• Row(s) updated: {0}", countUpdated));
                    if (countRemainsSame != 0)
                        sb.AppendLine(string.Format("• Identical row(s): {0}", countRemainsSame));

                    // With no connection string the database is not queried and the size is 0.
                    var tableSize = sourceConnectionString != null ? TableSizeProvider.GetTableSize(sourceConnectionString, difference.PendingStructureChange.ObjectOwner, difference.PendingStructureChange.ObjectName) : 0;
                    var includedColumns = _getColumnsToIncludeInDiff(difference.PendingDataDifference.TableMapping);

                    pendingChanges.Add(
                        PendingDataChangeFactory.CreatePendingDataChange(pendingChanges,
                            difference.PendingDataDifference,
                            source,
                            sb.ToString().Trim(),
                            excludedObjectList, string.Empty, string.Empty, includedColumns, difference.PendingStructureChange, tableSize));
                }
            }
        }

        /// <summary>
        /// Adds all tables that match, but not have data changes to the pendingChanges list. This method is used when in
        /// Source Control and Source-To-Target comparison mode. Including all tables in the comparison is necessary 
        /// while processing the projects within a solution.
        /// This method takes the data comparison differences and, for the tables with matching structures & no data 
        /// differences, creates a <see cref="PendingDataChange"/> instance and adds it to the pendingChanges list.
        /// </summary>
        /// <param name="pendingChanges">List of pending changes</param>
        /// <param name="sourceVsShadow">Source vs Shadow differences</param>
        /// <param name="excludedObjectList">List of database objects to exclude from processing.</param>
        /// <param name="sourceConnectionString">Connection string to source database</param>
        public static void PopulatePendingDataListIdentical(IList<PendingChange> pendingChanges,
            IDataComparison sourceVsShadow, ChangeTarget source, ChangeTarget destination,
            List<DatabaseObjectRef> excludedObjectList, string sourceConnectionString = null)
        {
            // The opposite of PopulatePendingDataList: only tables with no data differences.
            var toAdd = sourceVsShadow.TableDifferences.Where(x => x.DifferencesSummary.DifferenceCount() == 0).ToList();
            // Results go into concurrent bags and are added to pendingChanges only after the loop.
            // The list is read by other threads during the loop, so it must not change until then.
            // The bag does not keep the order of toAdd.
            var tempCollection = new ConcurrentBag<PendingChange>();
            var exceptions = new ConcurrentBag<Exception>();
            Parallel.ForEach(toAdd, comparedObject =>
            {
                try
                {
                    // Only the first table change with the same bracketed name is used. Tables
                    // with no such change are skipped.
                    var associatedPendingChange =
                         pendingChanges.FirstOrDefault(p => p.ObjectType == DatabaseObjectType.Table.ToString() && comparedObject.Name.Equals(p.SqlQualifiedObjectName, StringComparison.InvariantCultureIgnoreCase));
                    if (associatedPendingChange != null)
                    {
                        var countRemainsSame = comparedObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Same);
                        var sb = new System.Text.StringBuilder();
                        sb.AppendLine(string.Format("Row count: {0}", countRemainsSame));


                        // Each parallel item opens its own connection for the size query.
                        var tableSize = sourceConnectionString != null ? TableSizeProvider.GetTableSize(sourceConnectionString, 
                            associatedPendingChange.ObjectOwner, 
                            associatedPendingChange.ObjectName) : 0;

                        var includedColumns = _getColumnsToIncludeInDiff(comparedObject.TableMapping);

                        tempCollection.Add(PendingDataChangeFactory.CreatePendingDataChange(pendingChanges,
                            comparedObject, source, sb.ToString().Trim(),
                            excludedObjectList, string.Empty,
                            string.Empty, includedColumns, associatedPendingChange, tableSize));
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            });

            // It is all or nothing. If any table fails, none are added, and every failure is
            // thrown together.
            if (!exceptions.Any())
            {
                foreach (var item in tempCollection)
                {
                    pendingChanges.Add(item);
                }
            }
            else
            {
                throw new AggregateException(exceptions);
            }
        }


        /// <summary>
        /// For example, included columns Id and Name give "[Id],[Name]". With none included the
        /// result is an empty string. Names come from the first object's side.
        /// </summary>
        private static string _getColumnsToIncludeInDiff(ITableMapping mappedObject)
        {
            var sb = new StringBuilder();
            foreach (var item in mappedObject.FieldMappings.Where(x => x.Include))
            {
                if (sb.Length != 0)
                    sb.Append(@",");
                sb.Append(string.Format(@"[{0}]", item.Object1.Name));
            }

            return sb.ToString();
        }
    }
}

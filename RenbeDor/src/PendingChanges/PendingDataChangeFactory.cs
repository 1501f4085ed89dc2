/*
 * Builds one PendingDataChange for a table's data difference. The object's owner and name come
 * from Object1 of the table mapping. The action is chosen from the difference counts and the
 * change source, and selection is blocked while the table's structural change still has an action.
 * The summary ends up in this order: an oversize warning, then an import note, then a data-loss
 * warning, then the caller's summary text.
 */
using System;
using System.Collections.Generic;
using RenbeDor.Comparison;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    static class PendingDataChangeFactory
    {
        public static PendingDataChange CreatePendingDataChange(
            IEnumerable<PendingChange> container,
            IDatabaseDataDifference syncObject,
            ChangeTarget source,
            string summaryText,
            List<DatabaseObjectRef> excludedObjectList,
            string sourceSql,
            string destinationSql,
            string columnListToInclude,
            PendingChange structurePendingChange,
            long tableSize)
        {
            var pendingChange = new PendingDataChange();
            pendingChange.Container = container;
            pendingChange.ObjectType = "Data";
            pendingChange.ObjectOwner = syncObject.TableMapping.Object1.Owner;
            pendingChange.ObjectName = syncObject.TableMapping.Object1.Name;
            pendingChange.ColumnListToInclude = columnListToInclude;
            pendingChange.TableSize = tableSize;
            // Any row found only in side 2 counts as possible data loss. For example, 3 such rows
            // set the flag, and the warning is prefixed below.
            pendingChange.MayCauseDataLoss = syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.In2) != 0;
            pendingChange.StructurePendingChange = structurePendingChange;
            pendingChange.Summary = ((pendingChange.MayCauseDataLoss) ? "WARNING: Data loss may result from this change.\r\n" : "") + summaryText;
            // A table with no row differences gets no action and no source, and can't be selected.
            if (syncObject.DifferencesSummary.DifferenceCount() == 0)
            {
                pendingChange.Action = ChangeAction.None;
                pendingChange.Source = ChangeTarget.None;
                pendingChange.IsSelectable = false;
            }
            else
            {
                // When differences exist but none are In2, Different or In1, the change goes to
                // the project. Any row of those kinds makes it a deploy to the sandbox or the
                // shadow database instead.
                if (syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.In2) == 0 &&
                    syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Different) == 0 &&
                    syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.In1) == 0)
                {
                    pendingChange.Action = source == ChangeTarget.Sandbox ? ChangeAction.AddToProject : ChangeAction.UpdateInProject;
                }
                else
                {
                    pendingChange.Action = source == ChangeTarget.Sandbox ? ChangeAction.DeployToSandbox : ChangeAction.DeployToShadow;
                }
                pendingChange.Source = source;

                // The data change is selectable only when there is no structural change or that
                // change has Action None. Otherwise the table's structure has to be imported
                // first, as the prefixed note says.
                bool isSelectable = (pendingChange.StructurePendingChange == null) || (pendingChange.StructurePendingChange.Action == ChangeAction.None);
                if (!isSelectable)
                {
                    pendingChange.Summary = "NOTE: To import this data change, please import the Table's structural change first.\r\n" + pendingChange.Summary;
                }
                pendingChange.IsSelectable = isSelectable;
            }
            pendingChange.SyncObject = syncObject;
            // Runs after Action, IsSelectable and SyncObject are set, so whatever it reads of them
            // is already final.
            pendingChange.SetInitialSelection(excludedObjectList);
            pendingChange.SourceSql = sourceSql;
            pendingChange.DestinationSql = destinationSql;

            // Checked last, after TableSize and SyncObject are assigned. Its warning is prepended,
            // so it becomes the first line of the summary.
            if (pendingChange.IsTableOversized)
            {
                pendingChange.Summary = String.Format("WARNING: This table contains a large amount of data ({0} rows totalling {1}MB), which may affect build and deployment performance if imported.\r\n", pendingChange.RowCount, Math.Round(_convertKilobytesToMegabytes(pendingChange.TableSize),1)) + pendingChange.Summary;
            }

            return pendingChange;
        }

        /// <summary>
        /// Multiplies by 1/1024, so 1536 KB gives 1.5 MB; the caller rounds the result to one
        /// decimal place.
        /// </summary>
        private static double _convertKilobytesToMegabytes(long kilobytes)
        {
            const float oneKilobyteInMegebytes = 1f/1024f;
            return kilobytes*oneKilobyteInMegebytes;
        }
    }
}

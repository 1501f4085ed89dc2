/*
 * Represents a pending table-data synchronization whose selection state lives on the underlying
 * data-difference object rather than in a field, with a size check that flags large tables.
 */
using RenbeDor.Comparison;
using RenbeDor.Entities;
using System.Collections.Generic;
using Microsoft.Build.Utilities;

namespace RenbeDor.PendingChanges
{
    public class PendingDataChange : PendingChange
    {
        public PendingDataChange()
        {
            SourceSql = "";
            DestinationSql = "";
            ColumnListToInclude = "";
        }
        public PendingChange StructurePendingChange { get; set; }

        public string ColumnListToInclude { get; set; }
        
        /// <summary>
        /// Counts every kind of row difference in the sync object's summary, so SyncObject must be
        /// assigned before this is read.
        /// </summary>
        public long RowCount
        {
            get { return SyncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.All); }
        }

        public long TableSize { get; set; }

        /// <summary>
        /// True when both limits are passed, for example RowCount 2000 with TableSize 2000, or when
        /// TableSize alone exceeds 10240. RowCount 2000 with TableSize 1000 is not oversized.
        /// </summary>
        public bool IsTableOversized
        {
            get { return (RowCount > 1000 && TableSize > 1024) || TableSize > 1024*10; }
        }

        public IDatabaseDataDifference SyncObject { get; set; }

        public override string SourceSql { get; internal set; }

        public override string DestinationSql { get; internal set; }

        /// <summary>
        /// Reads and writes NeedsSynchronization on the sync object, so ForceSelect and setting
        /// Selected have the same effect here.
        /// </summary>
        public override bool Selected { get
        {
            return SyncObject.NeedsSynchronization;
        }
        set
        {
            SyncObject.NeedsSynchronization = value;
        }
        }

        public override void ForceSelect(bool selected)
        {
            Selected = selected;
        }

        internal override void SetInitialSelection(List<DatabaseObjectRef> excludedObjectList)
        {
            InitiallySelected = IsSelectable && !IsExcludedByRegex &&
                                !_doesObjectMatchAnyInList(excludedObjectList, ObjectType, SqlQualifiedObjectName);
            Selected = InitiallySelected;
        }
    }
}

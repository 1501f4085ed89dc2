/*
 * Represents a pending schema-object change, scripting both sides on demand. The user's selection
 * is kept apart from the flag passed to the comparison's difference object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    public class PendingSchemaChange : PendingChange
    {
        private bool _selected;

        public IComparisonOptions Options { get; set; }

        public IDatabaseDifference SyncObject { get; set; }

        public IDatabaseObject CatalogObject { get; set; }

        /// <summary>
        /// Scripted again with Options on every read, and the setter discards its value.
        /// </summary>
        public override string SourceSql
        {
            get { return SyncObject.ObjectIn1.ScriptObject(Options).ToString(); }
            internal set { }
        }

        public override string DestinationSql
        {
            get { return SyncObject.ObjectIn2.ScriptObject(Options).ToString(); }
            internal set { }
        }

        public override bool Selected
        {
            get { return _selected; }
            set { _select(value, false); }
        }

        public override void ForceSelect(bool selected)
        {
            _select(selected, true);
        }

        /// <summary>
        /// The user-facing flag always takes the new value. The sync object receives true only when
        /// the object isn't under deploy-changes control, the call is forced, or the action is a
        /// delete. Deselecting always clears both flags.
        /// </summary>
        private void _select(bool selected, bool force)
        {
            _selected = selected;
            SyncObject.Selected = (!IsObjectUnderDeployChangesControl || force || Action == ChangeAction.DeleteFromProject || Action == ChangeAction.DeleteFromDatabase) && _selected;
        }
        internal override void SetInitialSelection(List<DatabaseObjectRef> excludedObjectList)
        {
            InitiallySelected = IsSelectable && !IsExcludedByRegex && !_doesObjectMatchAnyInList(excludedObjectList, ObjectType, SqlQualifiedObjectName);
            Selected = InitiallySelected;
        }
    }
}

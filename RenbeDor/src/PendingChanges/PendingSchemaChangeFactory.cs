/*
 * Maps one schema difference to a PendingSchemaChange. The object's identity comes from ObjectIn2
 * when present, otherwise ObjectIn1. The action and source follow the difference type and the
 * change source, and data loss is flagged only for tables that carry warnings. Last, regex
 * exclusion is evaluated and the initial selection is applied from the excluded-object list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    public static class PendingSchemaChangeFactory
    {
        public static PendingSchemaChange CreatePendingChange(IComparisonOptions options,
            IEnumerable<PendingChange> container,
            IDatabaseDifference syncObject, 
            ChangeTarget source, 
            string summaryText, 
            string warningText, 
            List<DatabaseObjectRef> excludedObjectList,
            List<DatabaseObjectRegexItem> excludedObjectRegex,
            bool usingDeployChanges, bool isBoundToDependentObjects)
        {
            var pendingChange = new PendingSchemaChange();
            pendingChange.Options = options;
            pendingChange.Container = container;
            pendingChange.ObjectType = syncObject.ObjectType.ToString();
            // Only ObjectIn2 being null switches to side 1, for example on an OnlyIn1 difference;
            // otherwise side 2 names the object.
            if (syncObject.ObjectIn2 == null)
            {
                pendingChange.ObjectOwner = syncObject.ObjectIn1.Owner;
                pendingChange.ObjectName = syncObject.ObjectIn1.Name;
            }
            else
            {
                pendingChange.ObjectOwner = syncObject.ObjectIn2.Owner;
                pendingChange.ObjectName = syncObject.ObjectIn2.Name;
            }
            // warningText must not be null. An empty string, which the appender passes when no
            // warnings match, leaves the flag false, and non-table objects never set it.
            pendingChange.MayCauseDataLoss = (warningText.Length > 0) && (syncObject.ObjectType == DatabaseObjectType.Table);
            pendingChange.IsObjectUnderDeployChangesControl = usingDeployChanges;
            pendingChange.IsBoundToDependentObjects = isBoundToDependentObjects;
            pendingChange.Summary = ((pendingChange.MayCauseDataLoss) ? "WARNING: Data loss may result from this change.\r\n" : "") + summaryText;
            // An Equal difference gets no action and can't be selected.
            if (syncObject.Type == DatabaseDifferenceType.Equal)
            {
                pendingChange.Action = ChangeAction.None;
                pendingChange.Source = ChangeTarget.None;
                pendingChange.IsSelectable = false;
            }
            else if (syncObject.Type == DatabaseDifferenceType.Different || syncObject.Type == DatabaseDifferenceType.DifferentObjectsWithSameIdentifier)
            {
                pendingChange.Action = source == ChangeTarget.Sandbox ? ChangeAction.DeployToSandbox : ChangeAction.DeployToShadow;
                pendingChange.Source = source;
                pendingChange.IsSelectable = true;
            }
            else if (syncObject.Type == DatabaseDifferenceType.OnlyIn1)
            {
                pendingChange.Action = source == ChangeTarget.Sandbox ? ChangeAction.AddToProject : ChangeAction.UpdateInProject;
                pendingChange.Source = source;
                pendingChange.IsSelectable = true;
            }
            else if (syncObject.Type == DatabaseDifferenceType.OnlyIn2)
            {
                pendingChange.Action = source == ChangeTarget.Sandbox ? ChangeAction.RemoveFromSandbox : ChangeAction.RemoveFromShadow;
                pendingChange.Source = source;
                pendingChange.IsSelectable = true;
            }
            else
            {
                // Any other difference type throws. When called from the appender, this stops its
                // loop and leaves the changes already added in the list.
                throw new Exception("Unknown change scenario detected");
            }
            pendingChange.SyncObject = syncObject;
            pendingChange.CatalogObject = null;
            // Must follow the ObjectType and name assignments, because it matches the type string
            // and the qualified name built from them.
            pendingChange.IsExcludedByRegex = ExcludedDatabaseObjectRegexEvaluator.DoesObjectMatchAnyInRegex(excludedObjectRegex, pendingChange.ObjectType, pendingChange.SqlQualifiedObjectName);
            // Called after IsExcludedByRegex and IsSelectable are set, so the initial selection
            // can take both into account.
            pendingChange.SetInitialSelection(excludedObjectList);
            return pendingChange;
        }
    }
}

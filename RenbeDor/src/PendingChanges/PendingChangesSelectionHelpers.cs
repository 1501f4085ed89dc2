/*
 * Keeps pending-change selections consistent across lists: copies ticked objects from one list to
 * another, restores initial selections when changes come from only one source, and orders a list
 * by object type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    public static class PendingChangesSelectionHelpers
    {
        public static void SetSelectedPendingChanges(IList<PendingChange> copySelectionFrom,
            IList<PendingChange> copySelectionTo)
        {
            // Deferred query, re-run for each Contains call below, so cost grows with both list
            // sizes for every destination item. Type must match exactly; a null owner on the
            // source matches any owner.
            var matched = from pc in copySelectionFrom
                          from rc in copySelectionTo
                          where pc.Selected
                              && pc.ObjectType == rc.ObjectType
                              && (pc.ObjectOwner == null || pc.ObjectOwner.Equals(rc.ObjectOwner, StringComparison.InvariantCultureIgnoreCase))
                              && pc.ObjectName.Equals(rc.ObjectName, StringComparison.InvariantCultureIgnoreCase)
                          select rc;

            foreach (var pendingChange in copySelectionTo)
            {
                // Every destination item is forced, so any item with no selected counterpart is
                // deselected.
                pendingChange.ForceSelect(matched.Contains(pendingChange));
            }
        }

        public static void AutoSelectPendingChanges(IEnumerable<PendingChange> pendingChanges)
        {
            var hasProjectChanges = pendingChanges.Any(x => x.Action != ChangeAction.None && x.Source == ChangeTarget.Project);
            var hasSandboxChanges = pendingChanges.Any(x => x.Action != ChangeAction.None && x.Source == ChangeTarget.Sandbox);

            // When actionable changes come from both project and sandbox, the current selection is
            // left untouched.
            if (hasProjectChanges && hasSandboxChanges)
                return;

            foreach (var pendingChange in pendingChanges.Where(x => x.Action != ChangeAction.None))
            {
                // Entries with Action None keep whatever selection they already had.
                pendingChange.Selected = pendingChange.InitiallySelected;
            }
        }

        /// <summary>
        /// Case-insensitive sort of pending changes
        /// </summary>
        public static void SortPendingChanges(List<PendingChange> pendingChanges)
        {
            // Sorts by ObjectType only. List.Sort is not stable, so items of the same type can
            // change their relative order.
            var comparer = StringComparer.Create(CultureInfo.InvariantCulture, true);

            pendingChanges.Sort((change1, change2) => comparer.Compare(change1.ObjectType, change2.ObjectType));
        }
    }
}

/*
 * Base for one row in a pending-changes list: a database object (type, owner, name) with an
 * action, source and destination targets, and selection state whose behaviour subclasses supply.
 * Static helpers map a ChangeAction to its SQL verb and icon, and RevertAction gives the opposite
 * action. ConflictsWith searches the shared Container for a change to the same object coming from
 * a different source, so Container must be assigned before it is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RenbeDor.Entities;
using RenbeDor.Extensions;

namespace RenbeDor.PendingChanges
{
    public abstract class PendingChange
    {
        /// <summary>
        /// The list this change belongs to; ConflictsWith enumerates it, so it must be non-null and
        /// hold the sibling changes.
        /// </summary>
        public IEnumerable<PendingChange> Container;
        public abstract bool Selected { get; set; }
        public abstract string SourceSql { get; internal set; }
        public abstract string DestinationSql { get; internal set; }

        public abstract void ForceSelect(bool selected);
        /// <summary>
        /// Receives the excluded-object list; subclasses can test membership with
        /// _doesObjectMatchAnyInList.
        /// </summary>
        internal abstract void SetInitialSelection(List<DatabaseObjectRef> excludedObjectList);

        protected PendingChange()
        {
            // Destination defaults to Shadow, while Source is left at the enum's default until
            // set.
            Destination = ChangeTarget.Shadow;
        }

        public ChangeTarget Source { get; set; }

        public string ObjectType { get; set; }

        /// <summary>
        /// Project-side actions map to their database-side opposite and back; e.g. AddToProject
        /// gives DeleteFromDatabase, and AddToDatabase gives DeleteFromProject. Sandbox and shadow
        /// deploys revert to ModifyInDatabase, and removals revert to AddToDatabase. Any value not
        /// listed throws.
        /// </summary>
        public ChangeAction RevertAction
        {
            get
            {
                switch (Action)
                {
                    case ChangeAction.AddToProject:
                    case ChangeAction.UpdateInProject:
                        return ChangeAction.DeleteFromDatabase;
                    case ChangeAction.ModifyInProject:
                    case ChangeAction.DeployToSandbox:
                    case ChangeAction.DeployToShadow:
                        return ChangeAction.ModifyInDatabase;
                    case ChangeAction.DeleteFromProject:
                    case ChangeAction.RemoveFromSandbox:
                    case ChangeAction.RemoveFromShadow:
                        return ChangeAction.AddToDatabase;
                    case ChangeAction.AddToDatabase:
                        return ChangeAction.DeleteFromProject;
                    case ChangeAction.ModifyInDatabase:
                        return ChangeAction.ModifyInProject;
                    case ChangeAction.DeleteFromDatabase:
                        return ChangeAction.AddToProject;
                    case ChangeAction.None:
                        return ChangeAction.None;
                    default:
                        throw new Exception("Unknown PendingChange Action enumeration: " + Action.ToString());
                }
            }
        }

        public PendingChange ConflictsWith
        {
            get
            {
                // Skips entries with no source and entries sharing this change's source, which
                // also excludes this change itself; returns null when nothing matches.
                return
                    Container.Where(r =>
                                    r.Source != ChangeTarget.None &&
                                    r.Source != Source &&
                                    _isSameObjectAs(r))
                        .FirstOrDefault();
            }
        }

        public ChangeTarget Destination { get; set; }

        public ChangeAction Action { get; set; }

        public string ActionText
        {
            get
            {
                return Action.GetDescription();
            }
        }

        public bool MayCauseDataLoss { get; set; }

        public string ObjectName { get; set; }

        public string ObjectOwner { get; set; }

        public string QualifiedObjectName
        {
            // Owner "dbo" and name "Users" give "dbo.Users"; a null or empty owner gives just
            // "Users".
            get { return (!String.IsNullOrEmpty(ObjectOwner) ? ObjectOwner + "." : String.Empty) + ObjectName; }
        }

        public string SqlQualifiedObjectName
        {
            get
            {
                // Gives "[dbo].[Users]", or "[Users]" without an owner; data comparison table
                // names are matched against this form.
                return !String.IsNullOrEmpty(ObjectOwner) ? "[" + ObjectOwner + "].[" + ObjectName + "]" : "[" + ObjectName + "]";
            }
        }

        public string Summary { get; set; }

        public bool InitiallySelected { get; set; }

        public bool IsExcludedByRegex { get; set; }

        public bool IsSelectable { get; set; }

        public bool IsObjectUnderDeployChangesControl { get; set; }

        public bool IsBoundToDependentObjects { get; set; }

        /// <summary>
        /// Groups actions by SQL verb: add and update give CREATE, modify and deploy give ALTER,
        /// and delete and remove give DROP. None gives an empty string, and unlisted values throw.
        /// </summary>
        public static string DbAction(ChangeAction action)
        {
            switch (action)
            {
                case ChangeAction.AddToProject:
                case ChangeAction.AddToDatabase:
                case ChangeAction.UpdateInProject:
                    return "CREATE";
                case ChangeAction.ModifyInProject:
                case ChangeAction.ModifyInDatabase:
                case ChangeAction.DeployToSandbox:
                case ChangeAction.DeployToShadow:
                    return "ALTER";
                case ChangeAction.DeleteFromProject:
                case ChangeAction.DeleteFromDatabase:
                case ChangeAction.RemoveFromSandbox:
                case ChangeAction.RemoveFromShadow:
                    return "DROP";
                case ChangeAction.None:
                    return "";
                default:
                    throw new Exception("Unknown PendingChange Action enumeration: " + action.ToString());
            }
        }

        /// <summary>
        /// Adds use the plus image, deletes and removes the cross, and modifies and deploys the
        /// pencil. None returns a blank 1x1 bitmap so a caller always gets an image.
        /// </summary>
        public static Image GetChangeActionImage(ChangeAction changeAction)
        {
            switch (changeAction)
            {
                case ChangeAction.AddToProject:
                    return Properties.Resources.plusimg;
                case ChangeAction.DeleteFromProject:
                    return Properties.Resources.cross.ToBitmap();
                case ChangeAction.ModifyInProject:
                    return Properties.Resources.pencil.ToBitmap();
                case ChangeAction.AddToDatabase:
                case ChangeAction.UpdateInProject:
                    return Properties.Resources.plusimg;
                case ChangeAction.DeleteFromDatabase:
                case ChangeAction.RemoveFromSandbox:
                case ChangeAction.RemoveFromShadow:
                    return Properties.Resources.cross.ToBitmap();
                case ChangeAction.ModifyInDatabase:
                case ChangeAction.DeployToSandbox:
                case ChangeAction.DeployToShadow:
                    return Properties.Resources.pencil.ToBitmap();
                case ChangeAction.None:
                    return new Bitmap(1, 1);
                default:
                    throw new Exception("Unknown icon type.");
            }
        }

        private bool _isSameObjectAs(PendingChange otherChange)
        {
            // A null owner on this side matches any owner, so the test is one-sided: a null-owner
            // change can match a change whose owner is set, but not the reverse. ObjectName and
            // ObjectType must be non-null on this side, or the calls throw.
            return (ObjectOwner == null || ObjectOwner.Equals(otherChange.ObjectOwner, StringComparison.InvariantCultureIgnoreCase))
                   && ObjectName.Equals(otherChange.ObjectName, StringComparison.InvariantCultureIgnoreCase)
                   && ObjectType.Equals(otherChange.ObjectType, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Determines if a current database object matches an entry in an excluded list object collection
        /// </summary>
        /// <param name="objectList">A list of excluded database objects</param>
        /// <param name="objectType">Type of the current database object being tested</param>
        /// <param name="sqlQualifiedObjectName">Name of the current database object being tested</param>
        /// <returns>True if a match is found.  False otherwise.</returns>
        protected static bool _doesObjectMatchAnyInList(List<DatabaseObjectRef> objectList, string objectType,
            string sqlQualifiedObjectName)
        {
            // Linear scan that stops at the first match; an empty list returns false.
            foreach (var objectListItem in objectList)
            {
                if (objectType.Equals(objectListItem.SqlObjectType, StringComparison.OrdinalIgnoreCase) &&
                    sqlQualifiedObjectName.Equals(objectListItem.SqlObjectQualifiedName,
                        StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

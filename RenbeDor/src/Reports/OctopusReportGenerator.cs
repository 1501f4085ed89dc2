/*
 * Builds a deployment summary in Markdown mixed with inline HTML. It has a header naming the
 * target and time, a numbered list of unapplied migrations, and then the pending changes split
 * into table changes and all other objects. Each change line gets a color and symbol from its
 * action and data-loss flag, and every text value is escaped for Markdown before insertion. The
 * caller receives the StringBuilder and decides where the text goes.
 */
using RenbeDor.Entities;
using RenbeDor.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace RenbeDor.Reports
{
    public static class OctopusReportGenerator
    {
        /// <summary>
        /// pendingChanges and unappliedMigrations are enumerated several times (Count, foreach,
        /// Where, Except), so both must be re-enumerable and give the same items each time.
        /// </summary>
        public static StringBuilder GenerateOctopusReport(IEnumerable<PendingChanges.PendingChange> pendingChanges, FileInfo projectFile, IEnumerable<Migration> unappliedMigrations
                                                         , string targetServerDatabaseFormatted, string dateTimeFormatted, string diffReportFilename)
        {
            var blueprintSB = new StringBuilder();
            blueprintSB.AppendLine(
                $"<small>These lists are based on " +
                $" **{targetServerDatabaseFormatted.EscapeMarkdown()}** at {dateTimeFormatted.EscapeMarkdown()}.<br/>" +
                $"The actual list of migrations to be deployed and the changes to be made may vary depending on the state of the target environment.</small>");

            blueprintSB.AppendLine("<br/>");
            blueprintSB.AppendLine("<br/>");
            blueprintSB.AppendLine("**Migrations pending**");

            if (unappliedMigrations.Count() != 0)
            {
                int j = 1; foreach (var i in unappliedMigrations)
                {
                    // Migration paths are made relative to the project directory, XML-escaped,
                    // then Markdown-escaped. Numbering starts at 1, so three migrations show as
                    // 1., 2. and 3.
                    blueprintSB.AppendLine(
                        string.Format("<br/> <span style=\"color : black; font-weight : bold; font-family : Consolas\"> {0}. </span>  {1}", j, SecurityElement.Escape(i.GetMigrationSubPath(projectFile.Directory.FullName)).EscapeMarkdown())
                        );
                    j++;
                }
            }
            else
            {
                blueprintSB.AppendLine(string.Format("<br/> *{0}*", "No migrations pending deployment".EscapeMarkdown()));
            }

            blueprintSB.AppendLine("<br/>");
            blueprintSB.AppendLine("<br/>");

            //Group most schema changes together
            blueprintSB.AppendLine("**Table changes**");

            // ObjectType must equal "Table" exactly and case-sensitively; any other spelling falls
            // into the other-object group.
            var changesOfTableObjects = pendingChanges.Where(x => x.ObjectType == "Table");
            blueprintSB.Append(_getPendingChangePreviewMarkdown(changesOfTableObjects, false));
            blueprintSB.AppendLine("<br/>");
            blueprintSB.AppendLine("<br/>");

            //Group non-table schema changes together
            blueprintSB.AppendLine("**Other object changes**");
            // Except is a set operation, so the other group holds each distinct non-table change
            // once, compared by PendingChange equality.
            var changesOfNonTableObjects = pendingChanges.Except(changesOfTableObjects);
            blueprintSB.Append(_getPendingChangePreviewMarkdown(changesOfNonTableObjects, true));

            // The diff-report note is added only when at least one change exists.
            if (pendingChanges.Count() != 0)
            {
                blueprintSB.AppendLine($"<br/><br/><small>A side-by-side diff report (**{diffReportFilename.EscapeMarkdown()}**) can be found in the project's build artifacts.</small>");
            }
            return blueprintSB;
        }

        private static string _getPendingChangePreviewMarkdown(IEnumerable<PendingChanges.PendingChange> pendingChanges, bool includeObjectType)
        {
            var previewStr = new StringBuilder();
            if (pendingChanges.Count() != 0)
            {
                foreach (var change in pendingChanges)
                {
                    //START: Markdown color formatting:
                    var actionColor = (change.MayCauseDataLoss || change.Action == ChangeAction.DeleteFromProject) ? "red"
                                   : (change.Action == default(ChangeAction)) ? "green"
                                   : "black";

                    var actionSymbol = (change.Action == ChangeAction.DeleteFromProject) ? "<<"
                                    : (change.Action == default(ChangeAction)) ? ">>"
                                    : "<>";

                    // The object type is shown only for the other-object group, since every entry
                    // in the table group is a table.
                    var optionalObjectTypeString = includeObjectType ? string.Format("*({0})*", change.ObjectType.EscapeMarkdown()) : "";
                    previewStr.AppendLine(string.Format
                                         ("<br/> <span style=\"color : {0}; font-weight : bold; font-family : Consolas\"> {1} </span> {2} {3}"
                                         , actionColor, actionSymbol.EscapeMarkdown(), optionalObjectTypeString, change.QualifiedObjectName.EscapeMarkdown()));
                    //END
                }
            }
            else
            {
                // An empty group still gets a line, so each heading always has content under it.
                previewStr.AppendLine("<br/> *None found*");
            }

            return previewStr.ToString();
        }
    }
}

/*
 * Turns a database comparison into pending schema changes: it keeps only non-equal differences,
 * skipping the migration log table and view. For each difference it gathers that object's
 * comparison messages and warnings as bullet text and checks whether dependency rules bind it to
 * other objects. It then appends one change built by PendingSchemaChangeFactory to the caller's
 * list. Once the list is built it clears the Selected flag on every difference it processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RenbeDor.Comparison;
using RenbeDor.Dependencies;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.SqlCompare;

namespace RenbeDor.PendingChanges
{
    public static class PendingChangeListAppender
    {
        public static void PopulatePendingChangeList(IComparisonOptions options,
            IList<PendingChange> pendingChanges,
            IComparison comparison,
            IDatabaseDifferences differences,
            ChangeTarget source,
            string migrationLogSchemaName,
            string migrationLogTableName,
            string migrationLogViewName,
            List<DatabaseObjectRef> excludedObjectList,
            List<DatabaseObjectRegexItem> excludedRegexes,
            bool deployChangesForProgrammableObjects,
            List<string> supportedDeployChangeObjectTypesList,
            IEnumerable<IDependencyRuleViolation> dependencyRuleViolations)
        {
            // The log objects are matched by their bracketed, schema-qualified name, ignoring
            // case. For example, schema "dbo" and table "Log" give "[dbo].[Log]". The table test
            // applies only to Table differences and the view test only to View differences, so a
            // view named like the log table is kept.
            List<IDatabaseDifference> comparisonResults = differences
                    .Where(o => o.Type != DatabaseDifferenceType.Equal)
                    .Where(o => o.ObjectType != DatabaseObjectType.Table || !o.Name.Equals(string.Format("[{0}].[{1}]", migrationLogSchemaName, migrationLogTableName), StringComparison.InvariantCultureIgnoreCase))
                    .Where(o => o.ObjectType != DatabaseObjectType.View || !o.Name.Equals(string.Format("[{0}].[{1}]", migrationLogSchemaName, migrationLogViewName), StringComparison.InvariantCultureIgnoreCase))
                    .ToList();

            // With nothing to add, the list is left untouched and no Selected flag is reset.
            if (comparisonResults.Count == 0)
            {
                return;
            }

            // Messages and warnings are copied to lists once, so the per-difference filters below
            // don't enumerate the comparison again.
            var comparisonMessages = comparison.Messages.ToList();
            var comparisonWarnings = comparison.Warnings.ToList();
            // This set decides, per difference, whether the deploy-changes flag passed to the
            // factory can be true.
            var supportedDeployChangeObjectTypes = CompareObjectTypeReader.GetObjectTypesFromList(supportedDeployChangeObjectTypesList,
                DefaultObjectTypes.DeployChanges);
            foreach (IDatabaseDifference syncObject in comparisonResults)
            {
                // Falls back to ObjectIn2 when ObjectIn1 is null, so messages are matched against
                // whichever side holds the object; object.Equals also tolerates a null on either
                // side.
                IDatabaseObject structureObject = syncObject.ObjectIn1 ?? syncObject.ObjectIn2;

                // Collect any messages related to this structural change
                var sbMessage = new StringBuilder();
                foreach (IComparisonMessage message in comparisonMessages.Where(x => object.Equals(x.DatabaseObject, structureObject)))
                {
                    // A separator is written only before the second and later entries, so two
                    // messages "A" and "B" give "• A\r\n• B". No messages gives an empty string.
                    sbMessage.Append(((sbMessage.Length > 0) ? "\r\n" : "") + "• " + message.Text);
                }

                // Collect any warnings related to this structural change
                var sbWarnings = new StringBuilder();
                foreach (IComparisonMessage warning in comparisonWarnings.Where(x => object.Equals(x.DatabaseObject, structureObject)))
                {
                    sbWarnings.Append(((sbWarnings.Length > 0) ? "\r\n" : "") + "• " + warning.Text);
                }

                var isBoundToDependent = DifferenceRuleValidator.IsBoundToDependentObjects(syncObject, dependencyRuleViolations);
                // The list receives the new change only after it is built, and it is passed in as
                // the container. Deploy changes are used only when the setting is on and this
                // difference's object type is in the supported set.
                pendingChanges.Add(PendingSchemaChangeFactory.CreatePendingChange(options, pendingChanges, syncObject, source, sbMessage.ToString(), sbWarnings.ToString(), excludedObjectList, excludedRegexes, deployChangesForProgrammableObjects && supportedDeployChangeObjectTypes.Contains(syncObject.ObjectType), isBoundToDependent));
            }

            // The reset runs after the first loop ends, so every factory call saw the Selected
            // values as they were on entry.
            foreach (IDatabaseDifference syncObject in comparisonResults)
            {
                syncObject.Selected = false;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RenbeDor.Comparison;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    public static class DifferencesSelectionHelpers
    {
        /// <summary>
        /// Pre-select differences based on supported object type
        /// </summary>
        /// <param name="supportedObjectTypes">Supported object types</param>
        /// <param name="settings">Project settings holding the exclusion list and migration log names</param>
        /// <param name="differences">Collection of differences to set selection state</param>
        public static void SelectDifferencesFromObjectTypes(DatabaseObjectType[] supportedObjectTypes,
            DatabaseProjectSettings settings, IDatabaseDifferences differences)
        {
            // Materialised before Selected is changed, so the query is not read while being
            // modified.
            foreach (IDatabaseDifference difference in
                differences.Where(o => supportedObjectTypes.Contains(o.ObjectType)).ToList())
            {
                difference.Selected = true;
            }

            // Exclusions run after selection, so an excluded object stays unselected even if its
            // type is supported.
            _excludeObjectsFromComparison(differences, settings.ExcludedObjectsFromImportRegex);

            //Even if ExcludedObjectsFromImportRegex is empty, always exclude the Migration Log
            var list =
                ExcludedDatabaseObjectRegexProvider.GetRegexObjectListFromStringList(new List<string>()
                {
                    string.Format(@"Table=\[{0}\]\.\[{1}\]", Regex.Escape(settings.MigrationLogSchemaName),
                        Regex.Escape(settings.MigrationLogTableName)),
                    string.Format(@"View=\[{0}\]\.\[{1}\]", Regex.Escape(settings.MigrationLogSchemaName),
                        Regex.Escape(settings.MigrationLogViewName))
                });
            // Regex.Escape makes the migration log schema and names match literally, even with
            // regex characters in them.
            _excludeObjectsFromComparison(differences, list);
        }

        /// <summary>
        /// Pre-select differences based on check boxes checked from pending changes
        /// </summary>
        /// <param name="pendingChanges">Collection of pending changes to check for match</param>
        /// <param name="differences">Collection of differences to set selection state</param>
        public static void SelectDifferencesFromPendingChanges(IEnumerable<PendingChange> pendingChanges, IDatabaseDifferences differences)
        {
            // Each difference is keyed by its object in both databases. A pending change then
            // finds it whether the object exists only in the project, only in the database, or in
            // both. A later difference with the same key replaces an earlier one.
            var diffDict = new Dictionary<DifferenceSummary, IDatabaseDifference>();
            foreach (IDatabaseDifference diff in differences)
            {
                if (diff.ObjectIn1 != null)
                {
                    var summary = DifferenceSummary.FromDifference(diff.ObjectType, diff.ObjectIn1);
                    diffDict[summary] = diff;
                }
                if (diff.ObjectIn2 != null)
                {
                    var summary = DifferenceSummary.FromDifference(diff.ObjectType, diff.ObjectIn2);
                    diffDict[summary] = diff;
                }
            }

            // This only ever sets Selected to true. A pending change with no matching difference
            // is ignored, and differences already selected stay selected.
            foreach (PendingChange pc in pendingChanges)
            {
                var summaryFromPc = DifferenceSummary.FromPendingChange(pc);
                IDatabaseDifference diffFromPc;
                if (diffDict.TryGetValue(summaryFromPc, out diffFromPc))
                {
                    diffFromPc.Selected = true;
                }
            }
        }

        /// <summary>
        /// Examines the differences and de-selects (No Action) any flagged on <see cref="DatabaseProjectSettings"/>
        /// </summary>
        /// <param name="dbObjects">Collection of database differences to exclude from import</param>
        /// <param name="objectRegexList">List of regex strings to identify objects to exclude</param>
        private static void _excludeObjectsFromComparison(IDatabaseDifferences dbObjects,
            List<DatabaseObjectRegexItem> objectRegexList)
        {
            // This only clears Selected and never sets it. An empty regex list leaves every
            // difference unchanged.
            foreach (IDatabaseDifference mappedObject in dbObjects.Where(
                mappedObject => ExcludedDatabaseObjectRegexEvaluator.DoesObjectMatchAnyInRegex(
                    objectRegexList, 
                    mappedObject.ObjectType.ToString(), 
                    mappedObject.Name))
                .ToList())
            {
                mappedObject.Selected = false;
            }
        }

        /// <summary>
        /// De-selects all differences (aka No Action) from a <see cref="IDatabaseDifference"/> client
        /// </summary>
        /// <param name="differences">Collection of differences to set selection state</param>
        public static void UnselectAllDifferences(IDatabaseDifferences differences)
        {
            foreach (var diff in differences)
            {
                diff.Selected = false;
            }
        }
    }
}

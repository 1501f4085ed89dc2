/*
 * Finds and hides differences for internal bookkeeping objects: a migration log table and view and
 * a snapshot table in a configured schema, plus one extended property matched by a fixed name.
 * GetInternalObjects does the matching, and FilterInternalObjects hides each match on the same
 * Differences collection.
 */
using System.Collections.Generic;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Versioning.Engine.Api;
using System;
using System.Linq;

namespace RenbeDor.Comparison.SqlCompare
{
	internal static class SqlCompareInternalObjectsFilter
	{
		private const string IsSqlCloneDatabaseExtendedPropertyName = "\0\0\0\0\0\0IsSQLCloneDatabase";

		internal static void FilterInternalObjects(Differences differences, IComparisonFilterSettings comparisonFilterSettings)
		{
			// The matches are already collected into a list, so Hide runs only after the query
			// over differences has finished.
			var internalObjects = GetInternalObjects(differences, comparisonFilterSettings);

			// Each match must be an engine Difference, because the loop casts every element to
			// that type.
			foreach (Difference internalDifference in internalObjects)
			{
				differences.Hide(internalDifference);
			}
		}

		internal static IReadOnlyCollection<ICompareDifference> GetInternalObjects(IEnumerable<ICompareDifference> differences, IComparisonFilterSettings comparisonFilterSettings)
		{
			var schemaName = comparisonFilterSettings.InternalObjMigrationLogSchemaName;
			return differences.Where(diff => diff.Match(ObjectType.Table, schemaName, comparisonFilterSettings.InternalObjMigrationTableName)
				|| diff.Match(ObjectType.View, schemaName, comparisonFilterSettings.InternalObjMigrationViewName)
				|| diff.Match(ObjectType.Table, schemaName, comparisonFilterSettings.InternalObjSnapshotTableName)
				|| diff.Match(ObjectType.ExtendedProperty, IsSqlCloneDatabaseExtendedPropertyName)).ToList();
		}

		/// <summary>
		/// Builds the bracketed form and ignores case, so schema dbo and name Log match
		/// "[DBO].[log]" but not "dbo.Log".
		/// </summary>
		private static bool Match(this ICompareDifference difference, ObjectType objectType, string schemaName, string objectName)
			=> difference.DatabaseObjectType == objectType
				&& difference.Name.Equals($"[{schemaName}].[{objectName}]", StringComparison.InvariantCultureIgnoreCase);

		/// <summary>
		/// Compares the whole name, adding no brackets or schema.
		/// </summary>
		private static bool Match(this ICompareDifference difference, ObjectType objectType, string objectName)
			=> difference.DatabaseObjectType == objectType
				&& difference.Name.Equals(objectName, StringComparison.InvariantCultureIgnoreCase);
	}
}

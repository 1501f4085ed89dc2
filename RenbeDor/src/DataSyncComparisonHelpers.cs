/*
 * Prepares and starts a data comparison limited to the tables and columns configured for data
 * sync. CompareData first narrows the table mappings through _applyDataExclude, then hooks the
 * progress callback to the comparison's Status event and runs the comparison. It returns false,
 * without comparing, when nothing is configured or no mapping matches the configuration, and true
 * once the comparison has been run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Entities;
using RenbeDor.ProgressReporting;
using Microsoft.Build.Utilities;

namespace RenbeDor
{
	public static class DataSyncComparisonHelpers
	{
		public static bool CompareData(IDataComparison data, IDatabase sandboxData, IDatabase shadowData, ITableMappings mappings,
				ProgressReporterWrapper progressReporterWrapper, DatabaseProjectSettings settings, TaskLoggingHelper logger = null)
		{
			// An empty include list ends here before any mapping is modified.
			if (settings.IncludeObjectsInDataSyncRef.Count == 0)
				return false;

			progressReporterWrapper.ProgressReporter.CurrentStatus = "Comparing data...";
			_applyDataExclude(mappings, settings.IncludeObjectsInDataSyncRef, settings.ExcludeColumnsFromDataSyncRef);

			if (!mappings.Any(x => x.Include))
			{
                if (logger != null)
                {
                    logger.LogMessage("DATA SYNC: No tables selected for sync.");
                }
				return false;
			}
			progressReporterWrapper.ProgressReporter.CurrentStatus = "Starting data compare...";
			// The callback is attached before CompareDatabases so status updates raised during the
			// comparison reach the progress reporter.
			data.Status += progressReporterWrapper.StatusCallback;

			data.CompareDatabases(sandboxData, shadowData, mappings);
			return true;
		}

		/// <summary>
		/// Every table mapping starts excluded, so only tables named in the include list take part.
		/// Include references that match no mapping are ignored.
		/// </summary>
		private static void _applyDataExclude(ITableMappings mappings, List<DatabaseObjectRef> includeObjectsInDataSyncRef, List<DatabaseObjectRef> excludeColumnsFromDataSyncRef)
		{
			//Excludes entire table:
			foreach (var mapping in mappings)
				mapping.Include = false;

			foreach (
					var includedTable in includeObjectsInDataSyncRef)
			{
				// Object2 is preferred and Object1 is used when Object2 is null. Names are
				// compared without regard to case, and only the first matching mapping is switched
				// on.
				var tableMapping =
						mappings.FirstOrDefault(
								mapping =>
										(mapping.Object2 ?? mapping.Object1).FullyQualifiedName.Equals(includedTable.SqlObjectQualifiedName,
												StringComparison.OrdinalIgnoreCase));
				if (tableMapping != null)
				{
					//Include necessary tables
					tableMapping.Include = true;

					//Now exclude necessary columns
					foreach (var columnMapping in tableMapping.FieldMappings)
					{
						var tableObject = (tableMapping.Object2 ?? tableMapping.Object1);
						// For a table [dbo].[Orders] and a column named Notes this gives
						// [dbo].[Orders].[Notes], the form matched against the exclusion
						// references. Columns not listed keep their current Include value.
						var fullColumnName = string.Format("[{0}].[{1}].[{2}]", tableObject.Owner, tableObject.Name,
								columnMapping.Object1.Name);
						//Migration scripts always use source column name
						if (excludeColumnsFromDataSyncRef.Any(
								x => x.SqlObjectQualifiedName.Equals(fullColumnName, StringComparison.OrdinalIgnoreCase)))
							columnMapping.Include = false;
					}
				}
			}
		}
	}
}

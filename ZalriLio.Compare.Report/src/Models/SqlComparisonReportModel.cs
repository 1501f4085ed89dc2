/*
 * Holds every value the report needs in one object. The constructor copies its seventeen arguments
 * straight into properties with private setters, so code outside the class can read them but not
 * change them after creation. No argument is checked, so null or empty values pass through
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace ZalriLio.Compare.Report.Models
{
	class SqlComparisonReportModel
	{
		/// <summary>
		/// The arguments are positional, and many of them share the string type, such as the three
		/// URLs. Swapping two of them compiles without error and silently moves values to the wrong
		/// property.
		/// </summary>
		public SqlComparisonReportModel(DateTime createdOn, DataSourceModel source, DataSourceModel target, ObjectCountsModel objectCounts, IEnumerable<ModifiedSqlObjectModel> modifiedObjects, IEnumerable<CreatedSqlObjectModel> createdObjects, IEnumerable<DroppedSqlObjectModel> droppedObjects, IEnumerable<IdenticalSqlObjectModel> identicalObjects, IEnumerable<WarningModel> warnings, string updateSql, string productName, string productImage, string helpUrl, string feedbackUrl, string showIdenticalHelpUrl, bool hideIdenticalsIfNone, string licensingMessage )
		{
			CreatedOn = createdOn;
			Source = source;
			Target = target;
			ObjectCounts = objectCounts;
			ModifiedObjects = modifiedObjects;
			CreatedObjects = createdObjects;
			IdenticalObjects = identicalObjects;
			DroppedObjects = droppedObjects;
			Warnings = warnings;
			UpdateSql = updateSql;
			ProductName = productName;
			ProductImage = productImage;
			HelpUrl = helpUrl;
			FeedbackUrl = feedbackUrl;
			ShowIdenticalHelpUrl = showIdenticalHelpUrl;
			HideIdenticalsIfNone = hideIdenticalsIfNone;
			LicensingMessage = licensingMessage;
		}

		public DateTime CreatedOn { get; private set; }
    
		public DataSourceModel Source { get; private set; }
	
		public DataSourceModel Target { get; private set; }

		public ObjectCountsModel ObjectCounts { get; private set; }

		/// <summary>
		/// The sequence reference is stored as passed. A lazily evaluated query therefore runs
		/// again each time a reader enumerates it, and later changes to an underlying list show
		/// through.
		/// </summary>
		public IEnumerable<ModifiedSqlObjectModel> ModifiedObjects { get; private set; } 
		
		public IEnumerable<CreatedSqlObjectModel> CreatedObjects { get; private set; } 

		public IEnumerable<DroppedSqlObjectModel> DroppedObjects { get; private set; } 

		public IEnumerable<IdenticalSqlObjectModel> IdenticalObjects { get; private set; }

		public IEnumerable<WarningModel> Warnings { get; private set; }
		
		public string UpdateSql { get; private set; }

		public string ProductName { get; private set; }

		public string ProductImage { get; private set; }

		public string HelpUrl { get; private set; }

		public string FeedbackUrl { get; private set; }

		public string ShowIdenticalHelpUrl { get; private set; }

		public bool HideIdenticalsIfNone { get; private set; }

		public string LicensingMessage { get; private set; }
	}
}

/*
 * Declares the internal contract that turns a diff report XML document, warnings, update SQL and
 * display settings into a SqlComparisonReportModel. Only code in this assembly can implement or
 * call it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ZalriLio.Compare.Report.Models;

namespace ZalriLio.Compare.Report
{
	/// <summary>
	/// Generates the SQL comparison report model.
	/// </summary>
	interface ISqlComparisonReportModelGenerator
	{
		/// <summary>
		/// Several parameters are strings in a row, so arguments passed in the wrong order still
		/// compile.
		/// </summary>
		SqlComparisonReportModel GenerateModel(
		    XDocument diffReportXml,
		    StaticDataInfo staticDataInfo,
		    IEnumerable<CompareWarning> warnings,
		    string updateSql,
		    DateTimeOffset reportCreationDate,
		    bool includeIdenticalObjectsInReport,
		    string productName,
		    Stream imageSource,
            string helpUrl,
            string feedbackUrl,
            string showIdenticalHelpUrl,
            bool hideIdenticalsIfNone, string licensingMessage
			);
	}
}

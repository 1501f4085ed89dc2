using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace ZalriLio.Compare.Report
{
	/// <summary>
	/// Takes the raw diff XML and comparison outputs and returns the finished HTML report as a
	/// single string.
	/// </summary>
	public interface IHtmlReportGenerator
	{
		/// <summary>
		/// Generates the HTML report.
		/// </summary>
		/// <param name="diffReportXml">The diff report XML.</param>
		/// <param name="staticDataInfo">The static data info.</param>
		/// <param name="warnings">The warnings.</param>
		/// <param name="updateSql">The update SQL.</param>
		/// <param name="reportCreationDate">The report creation date.</param>
		/// <param name="includeIdenticalObjectsInReport">If set to <c>true</c> [include identical objects in report].</param>
		/// <param name="productName">Name of the product.</param>
		/// <param name="imageSource">The image source.</param>
		string GenerateReport(XDocument diffReportXml, StaticDataInfo staticDataInfo, IEnumerable<CompareWarning> warnings, string updateSql, DateTimeOffset reportCreationDate, bool includeIdenticalObjectsInReport, string productName, Stream imageSource);
	}
}

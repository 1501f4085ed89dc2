/*
 * Fills each pending data change with an XML preview of its table's rows, read from the source or
 * the destination database as chosen by the caller. AddDataDifferencesToPendingChanges opens one
 * connection and runs a FOR XML query per table. _formatXml re-indents the returned XML into
 * SourceSql or DestinationSql. Failures are recorded as SQL comment text in the same property
 * rather than thrown, except when the connection cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using RenbeDor.Entities;
using RenbeDor.ProgressReporting;

namespace RenbeDor
{
	public static class DataCompareHelpers
	{
		/// <summary>
		/// Only items that are PendingDataChange are touched, and only one side's text is set per
		/// call, so it is called once with isSource true and once with false to fill both sides.
		/// </summary>
		public static void AddDataDifferencesToPendingChanges(IList<PendingChanges.PendingChange> pendingChanges,
				string connectionString, bool isSource, ProgressReporter progressHandler)
		{
			using (var conn = new SqlConnection(connectionString))
			{
				// Open sits outside the try, so a connection failure propagates to the caller
				// instead of becoming a comment.
				conn.Open();
				try
				{
					foreach (
							var pendingDataChange in
									pendingChanges.Where(x => x is PendingChanges.PendingDataChange)
											.Cast<PendingChanges.PendingDataChange>())
					{
						// Tables with an empty column list are skipped and keep whatever text they
						// already had.
						if (pendingDataChange.ColumnListToInclude.Length > 0)
						{
							if (pendingDataChange.IsTableOversized)
							{
								var comment = "-- This table is too large to perform a side-by-side diff.";
								if (isSource)
									pendingDataChange.SourceSql = comment;
								else pendingDataChange.DestinationSql = comment;
							}
							else
							{
								progressHandler.Text = string.Format("Retrieving {0} data preview for {1}...", isSource ? "source" : "destination", pendingDataChange.QualifiedObjectName);
								// With ObjectName "Orders" each row becomes an Orders element
								// inside an OrdersStaticData root, and a name like O'Neil is
								// written O''Neil inside the quoted RAW name. ELEMENTS XSINIL
								// makes each column a child element and marks NULLs with xsi:nil,
								// and BINARY BASE64 emits binary columns as base64 text.
								using (
										var cmd = new SqlCommand(
												string.Format(
														"SELECT {2} FROM [{0}].[{3}] FOR XML RAW ('{1}'), ROOT ('{1}StaticData'), ELEMENTS XSINIL, BINARY BASE64",
														pendingDataChange.ObjectOwner.Replace("]", "]]"),
														pendingDataChange.ObjectName.Replace("'", "''"),
														pendingDataChange.ColumnListToInclude,
														pendingDataChange.ObjectName.Replace("]", "]]")), conn))
								{
									// The timeout is in seconds, so a slow preview fails quickly
									// and lands in the SqlException handler below.
									cmd.CommandTimeout = 10;
									cmd.CommandType = CommandType.Text;
									try
									{
										using (var xmlReader = cmd.ExecuteXmlReader())
										{
											while (xmlReader.Read())
											{
												var str = _formatXml(xmlReader.ReadOuterXml());
												if (isSource)
													pendingDataChange.SourceSql = str;
												else pendingDataChange.DestinationSql = str;
											}
										}
									}
									catch (SqlException ex)
									{
										var comment = "-- Error in diff operation: Command returned the following error: " + ex.Message;
										if (isSource)
											pendingDataChange.SourceSql = comment;
										else pendingDataChange.DestinationSql = comment;
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any other failure, such as XML that will not parse, writes the same message
					// onto every pending data change for this side, replacing previews already
					// stored earlier in the loop.
					foreach (
							var pendingDataChange in
									pendingChanges.Where(x => x is PendingChanges.PendingDataChange)
											.Cast<PendingChanges.PendingDataChange>())
					{
						var comment = "-- Could not initialize diff operation: " + ex.Message;
						if (isSource)
							pendingDataChange.SourceSql = comment;
						else pendingDataChange.DestinationSql = comment;
					}
				}
			}
		}

		/// <summary>
		/// An empty string is returned as is because XElement.Parse would throw on it. Otherwise
		/// the XML is written back with indentation, without a declaration and with each attribute
		/// on its own line.
		/// </summary>
		private static string _formatXml(string xml)
		{
			if (xml.Equals(string.Empty))
				return string.Empty;

			var stringBuilder = new StringBuilder();
			var element = XElement.Parse(xml);
			var settings = new XmlWriterSettings
			               {
				               OmitXmlDeclaration = true,
				               Indent = true,
				               NewLineOnAttributes = true
			               };

			using (var xmlWriter = XmlWriter.Create(stringBuilder, settings))
				element.Save(xmlWriter);
			return stringBuilder.ToString();
		}
	}
}

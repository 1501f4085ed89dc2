/*
 * Feeds DefaultHtmlReportGenerator a comparison with one changed table, one view only in the first
 * source and one procedure only in the second. It checks that both template placeholders are
 * replaced and that the JSON model counts one modified, one created and one dropped object. Both
 * sides of the changed line, the object names and display types, and the deployment script text
 * must all appear in the HTML.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Xunit;
using ZalriLio.Compare.Report;

namespace RenbeDor.Tests.Report
{
    public class HtmlReportTests
    {
        /// <summary>
        /// Each of the three statuses appears exactly once, so every count in the model below
        /// should be 1.
        /// </summary>
        private const string ComparisonXml = @"<comparison>
  <datasources>
    <datasource id='1' type='folder'><database>Scripts</database></datasource>
    <datasource id='2' type='live'><server>localhost</server><database>Shop</database></datasource>
  </datasources>
  <differences>
    <difference objecttype='table' status='different'>
      <object id='1' owner='dbo'>Customer</object>
      <object id='2' owner='dbo'>Customer</object>
      <comparisonstrings>
        <line type='different'><left>Name nvarchar(100)</left><right>Name nvarchar(50)</right></line>
      </comparisonstrings>
    </difference>
    <difference objecttype='view' status='onlyin1'>
      <object id='1' owner='dbo'>ActiveCustomers</object>
      <comparisonstrings><line><left>CREATE VIEW dbo.ActiveCustomers</left></line></comparisonstrings>
    </difference>
    <difference objecttype='storedprocedure' status='onlyin2'>
      <object id='2' owner='dbo'>OldReport</object>
      <comparisonstrings><line><right>CREATE PROCEDURE dbo.OldReport</right></line></comparisonstrings>
    </difference>
  </differences>
</comparison>";

        [Fact]
        public void GenerateReport_CarriesModifiedCreatedAndDroppedObjects()
        {
            var generator = new DefaultHtmlReportGenerator();

            string html = generator.GenerateReport(XDocument.Parse(ComparisonXml), StaticDataInfo.Empty, new CompareWarning[0],
                "ALTER TABLE dbo.Customer", DateTimeOffset.UtcNow, false, "RenbeDor", new MemoryStream(new byte[] { 1, 2, 3 }));

            // Only the replacement of the $favicon$ placeholder is checked below, not what the
            // three-byte stream becomes.
            Assert.DoesNotContain("$diffJsonModel$", html);
            Assert.DoesNotContain("$favicon$", html);
            Assert.Contains("\"modified\":1,\"created\":1,\"dropped\":1", html);
            Assert.Contains("Name nvarchar(50)", html);
            Assert.Contains("Name nvarchar(100)", html);
            Assert.Contains("\"objectName\":\"ActiveCustomers\"", html);
            // The display type is "Stored procedure", not the raw objecttype value storedprocedure
            // from the XML.
            Assert.Contains("\"objectType\":\"Stored procedure\"", html);
            Assert.Contains("ALTER TABLE dbo.Customer", html);
        }
    }
}

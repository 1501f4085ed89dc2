/*
 * Applies the simple HTML report stylesheet held in the resources to a hand-built comparison XML.
 * The input has two live data sources and two differences: a table only in the first source and a
 * view only in the second. The test checks that the HTML names the first source as
 * [server].[database], shows both objects and keeps the table's comparison text.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using RenbeDor.Properties;
using Xunit;

namespace RenbeDor.Tests.CoreResources
{
    public class SimpleHtmlReportTests
    {
        // The simple deploy-preview report is this stylesheet applied to the comparison XML that
        // DeployPreviewHtmlReportGenerator writes.
        [Fact]
        public void SimpleReportListsEachDifference()
        {
            const string comparisonXml =
                "<comparison direction=\"1to2\" timestamp=\"now\"><datasources>" +
                "<datasource type=\"live\" id=\"1\"><server>SANDBOX</server><database>Sales</database></datasource>" +
                "<datasource type=\"live\" id=\"2\"><server>SHADOW</server><database>Sales_Shadow</database></datasource>" +
                "</datasources><differences>" +
                "<difference objecttype=\"table\" status=\"onlyin1\" fqn=\"table-[dbo].[orders]\"><object owner=\"dbo\" id=\"1\">[dbo].[Orders]</object><object owner=\"\" id=\"2\" />" +
                "<comparisonstrings><line type=\"different\"><left>CREATE TABLE [dbo].[Orders]</left><right /></line></comparisonstrings></difference>" +
                "<difference objecttype=\"view\" status=\"onlyin2\" fqn=\"view-[dbo].[old]\"><object owner=\"\" id=\"1\" /><object owner=\"dbo\" id=\"2\">[dbo].[Old]</object>" +
                "<comparisonstrings /></difference>" +
                "</differences></comparison>";
            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(new StringReader(Resources.SQLCompareSimpleHTMLReport)))
            {
                // EnableScript allows script blocks inside the stylesheet, and the XmlUrlResolver
                // lets it resolve any include or import it refers to.
                transform.Load(reader, new XsltSettings { EnableScript = true }, new XmlUrlResolver());
            }

            var html = new StringWriter();
            using (var input = XmlReader.Create(new StringReader(comparisonXml)))
            {
                // A null argument list passes the stylesheet no parameters.
                transform.Transform(input, null, html);
            }

            Assert.Contains("[SANDBOX].[Sales]", html.ToString());
            // The \s* parts let whitespace and line breaks fall between the closing span and the
            // words, so the match does not depend on how the output is laid out.
            Assert.Matches(@"Create\s*</span>\s*table\s*\[dbo\]\.\[Orders\]", html.ToString());
            Assert.Contains("[dbo].[Old]", html.ToString());
            Assert.Contains("CREATE TABLE [dbo].[Orders]", html.ToString());
        }
    }
}

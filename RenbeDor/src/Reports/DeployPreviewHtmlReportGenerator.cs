/*
 * Builds a deploy-preview HTML report from a set of database differences, in one of two styles.
 * Both styles first turn the selected, non-equal differences into the same comparison XML through
 * _generateXml. The simple style writes that XML to a temporary file and runs an embedded XSLT
 * over it. The interactive style writes it into an in-memory XDocument and hands it to
 * DefaultHtmlReportGenerator, along with a licensing banner and an optional script. Images
 * embedded in the report are PNG resources encoded through Base64ImageEncoder, and
 * CreateHtmlReport owns the temporary file.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using ZalriLio.Compare.Report;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Entities;
using RenbeDor.Properties;

namespace RenbeDor.Reports
{
    public static class DeployPreviewHtmlReportGenerator
    {
        public static void CreateHtmlReport(FileInfo file, IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, ReportStyle reportStyle, string scriptFile)
        {
            // Created before the switch and deleted in the finally block, so it is removed
            // whichever style runs, even though only the simple style writes to it.
            string tempFile = Path.GetTempFileName();
            try
            {
                switch (reportStyle)
                {
                    case ReportStyle.Simple:
                        GenerateReportSimple(file, obDatabaseDifferences, enOptions, tempFile);
                        break;
                    case ReportStyle.Interactive:
                        GenerateReportInteractive(file, obDatabaseDifferences, enOptions, scriptFile);
                        break;
                    default:
                        throw new ArgumentException(string.Format("{0} has an invalid value.", "reportStyle"));
                }
            }
            catch (Exception e)
            {
                // Failures from either generator end here, including the ArgumentException for an
                // unrecognised style, and are only printed, so the caller gets no exception or
                // result showing the report was not written.
                System.Console.WriteLine("Unable to generate html report " + e.Message);
            }
            finally
            {
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Produces the interactive report: comparison XML is built into an XDocument, then
        /// DefaultHtmlReportGenerator turns it into one HTML string that is written to the output
        /// file, replacing any existing content.
        /// </summary>
        private static void GenerateReportInteractive(FileInfo file, IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, string scriptFile)
        {
            // Sets the generator's links, the HideIdenticalsIfNone flag and the HTML banner built
            // by GetLicensingMessage.
            var generator = new DefaultHtmlReportGenerator
                            {
                                FeedbackUrl = "https://www.vendor.example/change-report-give-feedback",
                                HelpUrl = "https://www.vendor.example/change-report-help",
                                HideIdenticalsIfNone = true,
                                LicensingMessage = GetLicensingMessage()
                            };

            var xDocument = new XDocument();

            using (var xmlWriter = xDocument.CreateWriter())
            {
                // Generate XML from differences
                _generateXml(xmlWriter, obDatabaseDifferences.Database1, obDatabaseDifferences.Database2, obDatabaseDifferences, enOptions);

                // Closing the writer commits everything _generateXml wrote into xDocument; it has
                // to happen before GenerateReport reads the document, or the document may be
                // incomplete.
                xmlWriter.Close();

                using (var rosetteStream = new MemoryStream())
                {
                    Resources.rrproject.Save(rosetteStream, ImageFormat.Png);
                    // Rewound after Save so the report generator reads the PNG from its first byte
                    // instead of from the end of the stream.
                    rosetteStream.Position = 0;

                    // A missing script file is not an error; the report is then generated with an
                    // empty script string.
                    var script = File.Exists(scriptFile) ? File.ReadAllText(scriptFile) : string.Empty;

                    // The differences come only from xDocument; static data and warnings are
                    // passed empty, and the current time is supplied as the report time.
                    var html = generator.GenerateReport(xDocument, StaticDataInfo.Empty, new System.Collections.Generic.List<CompareWarning>(), script, DateTimeOffset.Now, true,
                                       "RenbeDor", rosetteStream);

                    File.WriteAllText(file.FullName, html);
                }
            }
        }

        /// <summary>
        /// Builds the licensing banner as one HTML fragment: an inline style block, the small
        /// rosette as a Base64 PNG data URI, a line of text and a link that opens in a new tab,
        /// joined in that order with no separators.
        /// </summary>
        private static string GetLicensingMessage()
        {
            string encodedRosette = GetEncodedRosette();

            string style = "<style>.rosette{margin-top:-2px;margin-right:2px;} .licence-message{color:#ffffff;" +
                           "background-color:#373737;} .more-link{margin-left:5px;color:#73c0ef;} " +
                           ".more-link:hover{color:#3ca5df;}</style>";

            string rosette = string.Format("<img class=\"rosette\" src=\"data:image/png;base64,{0}\" />", encodedRosette);
            string text = "This report is a RenbeDor Pro feature.";
            string moreLink =
                "<a class=\"more-link\" target=\"_blank\" href=\"https://www.vendor.example/find-out-more-about-pro\">Find out more</a>";
            return string.Format("{0}{1}{2}{3}", style, rosette, text, moreLink);
        }

        /// <summary>
        /// Encodes the small rosette resource as PNG and returns its Base64 text for use in the
        /// banner's img data URI.
        /// </summary>
        private static string GetEncodedRosette()
        {
            using (var rosetteStream = new MemoryStream())
            {
                Resources.rosettesmall.Save(rosetteStream, ImageFormat.Png);
                // Save leaves the position at the end; without rewinding, ReadFully would read
                // nothing and the data URI would be empty.
                rosetteStream.Position = 0;

                return Base64ImageEncoder.Encode(rosetteStream);
            }
        }

        /// <summary>
        /// Produces the simple report: comparison XML goes to tempFile as UTF-16, then an XSLT
        /// stored as a string resource transforms that file into the output file.
        /// </summary>
        private static void GenerateReportSimple(FileInfo file, IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, string tempFile)
        {
            // Allows script blocks in the embedded stylesheet to compile and run during the
            // transform.
            XsltSettings settings = new XsltSettings
            {
                EnableScript = true
            };

            using (var readerstring = new StringReader(Resources.SQLCompareSimpleHTMLReport))
            using (var reader = XmlReader.Create(readerstring))
            using (var writer = new XmlTextWriter(tempFile, System.Text.Encoding.Unicode))
            {
                var transform = new XslCompiledTransform();

                transform.Load(reader, settings, new XmlUrlResolver());

                // Generate XML from differences
                _generateXml(writer, obDatabaseDifferences.Database1, obDatabaseDifferences.Database2, obDatabaseDifferences, enOptions);

                // Closes the writer so the whole XML document is flushed to disk before Transform
                // opens tempFile by path; transforming first could read a partial file.
                writer.Close();

                // Transform using XSLT
                transform.Transform(tempFile, file.FullName);
            }
        }
        /// <summary>
        /// Writes the comparison document that both report styles consume: a comparison root with
        /// direction and timestamp, a datasources section naming server and database for sides 1
        /// and 2, and a differences section. Each difference that is not Equal and is selected
        /// becomes a difference element with two object elements and, under comparisonstrings, line
        /// elements that pair left and right script lines.
        /// </summary>
        private static void _generateXml(XmlWriter writer, IDatabase dbSourceDatabase, IDatabase dbTargetDatabase, IDatabaseDifferences obDatabaseDifferences, IComparisonOptions options)
        {
            writer.WriteStartDocument();

            writer.WriteStartElement("comparison");

            writer.WriteAttributeString("direction", "1to2");
            // DateTime.Now is formatted with the current culture, so the timestamp text differs
            // between machines with different regional settings.
            writer.WriteAttributeString("timestamp", DateTime.Now.ToString());

            writer.WriteStartElement("datasources");

            writer.WriteStartElement("datasource");
            writer.WriteAttributeString("type", "live");
            writer.WriteAttributeString("id", "1");
            writer.WriteStartElement("server");
            writer.WriteString(dbSourceDatabase.ConnectionProperties.ServerName);
            writer.WriteEndElement();
            writer.WriteStartElement("database");
            writer.WriteString(dbSourceDatabase.ConnectionProperties.DatabaseName);
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("datasource");
            writer.WriteAttributeString("type", "live");
            writer.WriteAttributeString("id", "2");
            writer.WriteStartElement("server");
            writer.WriteString(dbTargetDatabase.ConnectionProperties.ServerName);
            writer.WriteEndElement();
            writer.WriteStartElement("database");
            writer.WriteString(dbTargetDatabase.ConnectionProperties.DatabaseName);
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteStartElement("differences");
            foreach (IDatabaseDifference dif in obDatabaseDifferences)
            {
                // Equal and unselected differences are skipped entirely, so only selected changes
                // reach the report.
                if (dif.Type != DatabaseDifferenceType.Equal && dif.Selected)
                {
                    writer.WriteStartElement("difference");
                    writer.WriteAttributeString("objecttype", dif.ObjectType.ToString().ToLower());
                    writer.WriteAttributeString("status", dif.Type.ToString().Trim().ToLower());
                    // fqn joins the lowercased object type and the lowercased name with a hyphen;
                    // if ObjectType prints as View and Name is Sales.Orders, fqn is
                    // view-sales.orders.
                    writer.WriteAttributeString("fqn", string.Format(
                        "{0}-{1}", dif.ObjectType.ToString().ToLower(), dif.Name.ToLower()));

                    switch (dif.Type)
                    {
                        // The side that lacks the object still gets an object element with an
                        // empty owner and no text, so in every case a difference has exactly two
                        // object elements, id 1 then id 2.
                        case DatabaseDifferenceType.OnlyIn1:
                            writer.WriteStartElement("object");
                            writer.WriteAttributeString("owner", ((ITSqlObject)dif.ObjectIn1).Owner);
                            writer.WriteAttributeString("id", "1");
                            writer.WriteString(((ITSqlObject)dif.ObjectIn1).FullyQualifiedName);
                            writer.WriteEndElement();

                            writer.WriteStartElement("object");
                            writer.WriteAttributeString("owner", "");
                            writer.WriteAttributeString("id", "2");
                            writer.WriteEndElement();
                            break;

                        case DatabaseDifferenceType.OnlyIn2:
                            writer.WriteStartElement("object");
                            writer.WriteAttributeString("owner", "");
                            writer.WriteAttributeString("id", "1");
                            writer.WriteEndElement();

                            writer.WriteStartElement("object");
                            writer.WriteAttributeString("owner", ((ITSqlObject)dif.ObjectIn2).Owner);
                            writer.WriteAttributeString("id", "2");
                            writer.WriteString(((ITSqlObject)dif.ObjectIn2).FullyQualifiedName);
                            writer.WriteEndElement();
                            break;
                        default:
                            writer.WriteStartElement("object");
                            writer.WriteAttributeString("owner", ((ITSqlObject)dif.ObjectIn1).Owner);
                            writer.WriteAttributeString("id", "1");
                            writer.WriteString(((ITSqlObject)dif.ObjectIn1).FullyQualifiedName);
                            writer.WriteEndElement();

                            writer.WriteStartElement("object");
                            writer.WriteAttributeString("owner", ((ITSqlObject)dif.ObjectIn2).Owner);
                            writer.WriteAttributeString("id", "2");
                            writer.WriteString(((ITSqlObject)dif.ObjectIn2).FullyQualifiedName);
                            writer.WriteEndElement();
                            break;
                    }

                    writer.WriteStartElement("comparisonstrings");
                    // Both sides are scripted as lists of regions, and the longer list sets how
                    // many region pairs are walked; for example, 3 regions on the left and 2 on
                    // the right give iCount 3, and at index 2 the right side is filled in by the
                    // catch below.
                    var ln1Regions = ((ITSqlObject)dif.ObjectIn1).ScriptObject(options);
                    var ln2Regions = ((ITSqlObject)dif.ObjectIn2).ScriptObject(options);
                    int iCount = ln1Regions.Count;
                    if (ln2Regions.Count > ln1Regions.Count)
                    {
                        iCount = ln2Regions.Count;
                    }
                    for (int iIndex = 0; iIndex < iCount; iIndex++)
                    {
                        var different = false;
                        string[] as1;
                        // Work around for deleted object. Since the regions count isn't the 
                        // same we need to create an empty array of the same size on the other side
                        try
                        {
                            as1 = (ln1Regions[iIndex].Sql).Split('\n');
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // The left side has no region at this index, so it becomes as many
                            // empty strings as the right region has lines, and each right line is
                            // then paired with an empty left line.
                            as1 = new string[ln2Regions[iIndex].Sql.Split('\n').Length];
                            for (int sindex = 0; sindex < as1.Length; sindex++)
                            {
                                as1[sindex] = string.Empty;
                            }
                        }

                        string[] as2;
                        try
                        {
                            as2 = (ln2Regions[iIndex].Sql).Split('\n');
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // Same padding for the right side when only the left region exists at
                            // this index; the array length equals as1.Length.
                            as2 = new string[ln1Regions[iIndex].Sql.Split('\n').Length];
                            for (int sindex = 0; sindex < as1.Length; sindex++)
                            {
                                as2[sindex] = string.Empty;
                            }
                        }

                        // flag value to catch situation of when there are more left lines than right
                        var leftGreaterThanRight = as1.Length > as2.Length;

                        if (leftGreaterThanRight)
                        {
                            different = true;
                        }

                        int i = 0;
                        // Pairs lines by position up to the shorter side. The comparison ignores
                        // case but runs on the untrimmed text, so lines differing only in
                        // surrounding whitespace, including a carriage return left by splitting on
                        // newline, are marked different even though both are written trimmed.
                        for (i = 0; i < as1.Length && i < as2.Length; i++)
                        {
                            writer.WriteStartElement("line");

                            // Case insensitive compare
                            if (string.Compare(as1[i], as2[i], true) != 0)
                            {
                                writer.WriteAttributeString("type", "different");
                            }
                            else
                            {
                                writer.WriteAttributeString("type", "same");
                            }

                            writer.WriteStartElement("left");
                            writer.WriteString(as1[i].Trim());
                            writer.WriteEndElement();
                            writer.WriteStartElement("right");
                            writer.WriteString(as2[i].Trim());
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        // whichever collection of strings is longer only, add lines for whichever is longer
                        var longerOfTheTwo = as2;
                        if (leftGreaterThanRight)
                        {
                            longerOfTheTwo = as1;
                        }

                        // Emits the leftover lines of the longer side, each marked different, with
                        // text only in that side's column; for example, 5 left lines and 3 right
                        // lines give three paired lines, then two lines with left text and an
                        // empty right element, since i carries on from where pairing stopped.
                        for (int z = i; z < longerOfTheTwo.Length; z++)
                        {
                            writer.WriteStartElement("line");

                            writer.WriteAttributeString("type", "different");
                            writer.WriteStartElement("left");

                            if (leftGreaterThanRight)
                            {
                                writer.WriteString(longerOfTheTwo[z].Trim());
                            }

                            writer.WriteEndElement();
                            writer.WriteStartElement("right");

                            if (!leftGreaterThanRight)
                            {
                                writer.WriteString(longerOfTheTwo[z].Trim());
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }

                    }
                    // Closes comparisonstrings, then the difference element.
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }
            // Closes differences and then the comparison root before ending the document.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
    }
}

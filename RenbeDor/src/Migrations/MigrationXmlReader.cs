/*
 * Pulls the first parseable Migration element out of arbitrary script text, such as the commented
 * header that MigrationMetadataGenerator emits, and returns it as its own XmlDocument, or null if
 * none loads. The text is read as an XML fragment, so surrounding text and several top-level nodes
 * are tolerated. Parse failures are logged at debug level instead of thrown.
 */
using System.IO;
using System.Linq;
using System.Xml;
using log4net;

namespace RenbeDor.Migrations
{
    public static class MigrationXmlReader
    {
        public static XmlDocument FindMigrationXml(string rawText, ILog log)
        {
            var nameTable = new NameTable();
            var namespaceManager = new XmlNamespaceManager(nameTable);
            var parserContext = new XmlParserContext(null, namespaceManager, null, XmlSpace.None);

            var settings = new XmlReaderSettings {ConformanceLevel = ConformanceLevel.Fragment};

            using (var textReader = new StringReader(rawText))
            using (var xmlReader = XmlReader.Create(textReader, settings, parserContext))
            {
                try
                {
                    // Incoming xml can be fragment, or valid. We need to strip off
                    // the migration xml document as XmlDocument can't process
                    // from fragments.
                    while (xmlReader.Read())
                    {
                        if (xmlReader.IsStartElement() && xmlReader.Name == "Migration")
                        {
                            try
                            {
                                // ReadOuterXml takes only this element and its content, giving a
                                // single-rooted string that LoadXml accepts; if LoadXml rejects
                                // it, the loop keeps looking for a later Migration element.
                                var tempXml = xmlReader.ReadOuterXml();

                                var document = new XmlDocument();
                                document.LoadXml(tempXml);
                                return document;
                            }
                            catch (XmlException ex)
                            {
                                log.Debug("Encountered invalid Migration Xml fragment in text '" + rawText + "': " + ex.Message + ")");
                            }
                        }
                    }
                }
                catch (XmlException ex)
                {
                    // An error from the reader itself ends the scan, so the method falls through
                    // to return null.
                    log.Debug("Unknown exception in parsing text '" + rawText + "': " + ex.Message);
                }
            }
            // Null covers both cases: no Migration element was present, or none could be loaded.
            return null;
        }
    }
}

using System.IO;
using System.Xml;
using RenbeDor.Properties;

namespace RenbeDor
{
    public static class DatabaseProjectMetadataGenerator
    {
        /// <summary>
        /// The .\ prefix still resolves to a file directly inside the project folder after
        /// Path.Combine.
        /// </summary>
        private const string DatabaseMetadataPath = @".\ZalriLioDatabaseInfo.xml";

        /// <summary>
        /// Writes the description file into the project folder, replacing any existing file, and
        /// returns a FileInfo for it.
        /// </summary>
        public static FileInfo CreateProjectMetadataFile(IDatabaseProject databaseProject)
        {
            //NOTE: This is based on ZalriLio.SQLCI\DatabaseProjectMetadataGenerator.cs
            //Attempting to create this properly rather than just using the template file
            //as the parents are going to be unpopulated

            var metadataFile = _getDatabaseMetadataFile(databaseProject);
            // Creates the project folder if missing so that Save does not fail.
            if (!metadataFile.Directory.Exists)
                metadataFile.Directory.Create();


            var doc = new XmlDocument();

            var databaseInformationElement = doc.CreateElement("DatabaseInformation");
            databaseInformationElement.SetAttribute("Version", "2");
            doc.AppendChild(databaseInformationElement);

            databaseInformationElement.AppendChild(_createElementWithText(doc, "ScriptFileEncoding", "UTF8"));
            databaseInformationElement.AppendChild(_createElementWithText(doc, "DefaultCollation",
                 databaseProject.Collation));

            databaseInformationElement.AppendChild(_createElementWithText(doc, "DefaultSchema", "dbo"));
            databaseInformationElement.AppendChild(_createElementWithText(doc, "DefaultUser", "dbo"));
            databaseInformationElement.AppendChild(_createElementWithText(doc, "DefaultFilegroup", "PRIMARY"));

            //this is to ensure the commands are compatible with the server, mainly used by Schema 
            //Synchronization

            var databaseVersion = DatabaseVersionProvider.GetVersionFromSqlDSP(databaseProject.SqlDSP);
            // An unrecognised platform writes "Unknown" here.
            databaseInformationElement.AppendChild(_createElementWithText(doc, "DatabaseVersion", databaseVersion));

            //10MiB as this is the template default
            databaseInformationElement.AppendChild(_createElementWithText(doc, "MaxDataFileSize", "10485760"));


            // InnerXml parses the resource text as child nodes, so malformed XML in the resource
            // throws at that assignment.
            var writeToFileOptionsElement = doc.CreateElement("WriteToFileOptions");

            //These are default settings used when a DB project is created in SSDT/VS,
            //stored as a resource
            writeToFileOptionsElement.InnerXml = Resources.ZalriLioWriteToFileOptions;
            databaseInformationElement.AppendChild(writeToFileOptionsElement);

            var dataFileSetElement = doc.CreateElement("DataFileSet");
            dataFileSetElement.AppendChild(_createElementWithText(doc, "Count", "0"));
            databaseInformationElement.AppendChild(dataFileSetElement);

            doc.Save(metadataFile.FullName);
            // A new FileInfo is returned so that Exists and Length reflect the file just saved.
            return new FileInfo(metadataFile.FullName);
        }

        private static XmlElement _createElementWithText (XmlDocument doc, string elementName, string innerText)
        {
            var element = doc.CreateElement(elementName);
            element.InnerText = innerText;
            return element;
        }


        private static FileInfo _getDatabaseMetadataFile(IDatabaseProject databaseProject)
        {
            return new FileInfo(
                Path.Combine(databaseProject.ProjectFolder.FullName, DatabaseMetadataPath)
                );
        }
    }
}

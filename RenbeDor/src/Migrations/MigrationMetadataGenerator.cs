/*
 * Builds the migration header: a Migration element carrying the ID, plus
 * TransactionHandling="Custom" when automatic handling is off. The same XML is returned as a
 * document and, through metadataString, as a T-SQL comment line followed by GO, which
 * MigrationXmlReader can locate again.
 */
using System;

namespace RenbeDor.Migrations
{
    public static class MigrationMetadataGenerator
    {
        public static System.Xml.XmlDocument GenerateMigrationMetadata(Guid migrationId, out string metadataString, bool automaticTransactionHandling = true)
        {
            System.Xml.XmlDocument metaDocument = new System.Xml.XmlDocument();
            var node = metaDocument.CreateElement("Migration");
            node.SetAttribute("ID", migrationId.ToString());
            if (!automaticTransactionHandling)
            {
                node.SetAttribute("TransactionHandling", "Custom");
            }
            metaDocument.AppendChild(node);

            metadataString = $"-- {metaDocument.OuterXml}\r\nGO\r\n";
            return metaDocument;
        }
    }
}

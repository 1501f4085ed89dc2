using System.IO;
using System.Text;
using log4net;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.TransactSql;

namespace RenbeDor.Migrations
{
    public static class MigrationMetadataAppender
    {
        /// <summary>
        /// Appends the metadata to the start of a migration file.
        /// </summary>
        /// <param name="migrationFile">The file to write the metadata to.</param>
        /// <param name="migrationId">The unique id for the migration.</param>
        /// <param name="sqlDsp">The SQL version.</param>
        /// <param name="log"> A logger. </param>
        /// <param name="automaticTransactionHandling">If PRINT CurrentTransactionType scripts should be added to the meta data. This is designed to alert the developer to the current Transaction type in SQL Management Studio.</param>
        /// <returns>An XmlDocument containing the migration metadata.</returns>
        public static System.Xml.XmlDocument AddMigrationMetadataToScript(FileInfo migrationFile, System.Guid migrationId, SqlDSP sqlDsp, ILog log, bool automaticTransactionHandling = true)
        {
            // Rewrites the file in place: the metadata comment block comes first, then the
            // original content. A missing or empty file gets an empty script for the given SQL
            // version instead.
            string migrationMetadata;
            var migrationMetadataXmlDoc = MigrationMetadataGenerator.GenerateMigrationMetadata(migrationId, out migrationMetadata, automaticTransactionHandling);
            // The content is read before the writer opens, because opening with append false
            // truncates the file.
            var migrationContent = migrationFile.Exists ? File.ReadAllText(migrationFile.FullName) : string.Empty;
            log.Debug("Writing New Script With MetaData " + migrationFile.FullName);
            // Note: We use a StreamWriter rather than File.WriteAllLines() as File.WriteAllLines() causes ZalriLio.Compare v7.4.0.71 to crash.
            using (var writer = new StreamWriter(migrationFile.FullName, false, Encoding.UTF8))
            {
                // Wrapping the metadata as a multiline comment token keeps the script valid T-SQL.
                var commentBlockMetadataXml = new TSqlParserToken(TSqlTokenType.MultilineComment, migrationMetadata);
                writer.Write(commentBlockMetadataXml.Text);
                // Write the original content from the file
                if (string.IsNullOrEmpty(migrationContent))
                {
                    _writeScriptToStream(TSqlScriptParser.CreateEmptyScript(sqlDsp), writer);
                }
                else
                {
                    _writeMigrationContentToStream(migrationContent, writer);
                }

                return migrationMetadataXmlDoc;
            }
        }

        /// <summary>
        /// A blank line separates the metadata comment from the content. If the first line starts
        /// with SET NUMERIC_ROUNDABORT, that line and the next three are dropped. Otherwise the
        /// first line is kept.
        /// </summary>
        private static void _writeMigrationContentToStream(string migrationContent, StreamWriter writer)
        {
            using (var sr = new StringReader(migrationContent))
            {
                var firstLine = sr.ReadLine();
                if (firstLine != null)
                {
                    if (firstLine.StartsWith("SET NUMERIC_ROUNDABORT"))
                    {
                        // Note! In SQL Data Compare 8.5 the SET NUMERIC_ROUNDABORT and SET ANSI_WARNINGS typically produce 3 lines in the output.
                        sr.ReadLine();
                        sr.ReadLine();
                        sr.ReadLine();
                        writer.WriteLine();
                    }
                    else
                    {
                        writer.WriteLine();
                        writer.WriteLine(firstLine);
                    }
                }

                var otherLines = sr.ReadToEnd();
                writer.Write(otherLines);
            }
        }

        private static void _writeScriptToStream(TSqlScript script, StreamWriter writer)
        {
            foreach (var tok in script.ScriptTokenStream)
            {
                writer.Write(tok.Text);
            }
        }
    }
}

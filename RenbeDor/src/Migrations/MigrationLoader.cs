using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using log4net;
using RenbeDor.TransactSql;

namespace RenbeDor.Migrations
{
    /// <summary>
    /// Class responsible for parsing migration scripts.
    /// </summary>
    public static class MigrationLoader {
        /// <summary>
        /// Shared log4net logger; it receives the debug trace of found headers and is passed to the
        /// metadata reader and appender.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MigrationLoader));

        /// <summary>
        /// Loads the migration.
        /// </summary>
        /// <param name="migration">Migration to be loaded (will be updated).</param>
        /// <param name="emptyFile">Whether migration filename is empty (skip checking).</param>
        /// <param name="metaDataOnly">Whether to do light parsing of migration and it's metadata only.</param>
        /// <param name="logger">Logger to be used for detected errors logging.</param>
        /// <param name="forceContinueOnError">Whether script parsing should aim to continue even in case there's an error.</param>
        /// <param name="fixMetadata">Whether to attempt to fix missing migration metadata.</param>
        /// <param name="migrationIndex">Migration index (number) within the full list.</param>
        public static void Load(Migration migration, bool emptyFile, bool metaDataOnly, TaskLoggingHelper logger, SqlDSP sqlDsp, bool forceContinueOnError, bool fixMetadata, int? migrationIndex = null) {
            // Resetting Migration's content
            migration.MigrationScript = null;
            // Cleared first so that an early return below, after a logged error, leaves the flag
            // false rather than stale from a previous load.
            migration.IsMetaDataLoadedOnly = false;
            // Errors is replaced again by each ParseScript call below; this empty list is what
            // remains if reading the file throws.
            migration.Errors = new System.Collections.Generic.List<ParseError>();
            migration.Index = migrationIndex;

            try {
                    // Reading and checksumming always use the complete file on disk; any trimming
                    // for metadata-only mode happens afterwards.
                    var filename = migration.MigrationFile.FullName;
                    string scriptText;
                    Encoding encoding;
                    // Reading-in to string first (as it might get updated within the method)
                    using (var migrationFileReader = new StreamReader(filename)) {
                        try {
                            scriptText = migrationFileReader.ReadToEnd();
                            encoding = migrationFileReader.CurrentEncoding;
                        } finally {
                            migrationFileReader.Close();
                        }
                    }
                    var rawScriptText = scriptText;

                    // DeployChanges scripts may be blank. With a logger the error is only logged
                    // and loading goes on, so the migration can still get an ID and metadata.
                    if (String.IsNullOrWhiteSpace(scriptText) && migration.MigrationType != MigrationType.DeployChanges) {
                        const string message = "Script must contain at least one T-SQL statement/batch.";
                        if (logger != null) {
                            logger.LogError(String.Empty, String.Empty, String.Empty, filename, 0, 0, 0, 0, message);
                        } else {
                            throw new Exception(message);
                        }
                    }

                    // The checksum comes from the whole file text in the encoding the reader
                    // detected, so it does not depend on metaDataOnly; it is recomputed only if
                    // inline dependencies change the text.
                    migration.Checksum = MigrationScriptFileHelpers.GetScriptChecksum(scriptText, encoding);
                    // emptyFile blanks RawSql but not the checksum, which was already taken from
                    // the file text.
                    migration.RawSql = emptyFile ? String.Empty : scriptText;

                    // Metadata-only parsing cuts the input down to the header. A DeployChanges
                    // script without a header is parsed as an empty string, and its ID is then
                    // derived from its path.
                    if (metaDataOnly) {
                        string migrationXml;
                        // On success scriptText becomes everything from the start of the file up
                        // to and including the header's closing "/>", so the parser still sees the
                        // comment that holds the tag.
                        if (_quickFindMigrationXml(scriptText, out migrationXml)) {
                            scriptText = migrationXml; // Using Migration header only for optimal parsing (skipping whole file)
                        } else if (migration.MigrationType == MigrationType.DeployChanges) {
                            scriptText = string.Empty;
                        }
                    }

                    if (logger != null) {
                        var migrationMessage = migrationIndex != null
                                               ? String.Format("{1}. {0}", migration.SubPath, migrationIndex)
                                               : String.Format("Parsing: {0}", migration.SubPath);

                        logger.LogMessageFromText(migrationMessage, MessageImportance.Low);
                    }

                    IList<ParseError> errorList;
                    // The first parse is needed here because the header is looked up in the parsed
                    // token stream's comments, not in the raw text.
                    var result = TSqlScriptParser.ParseScript(scriptText, migration.MigrationFile, out errorList, logger, sqlDsp, forceContinueOnError);
                    migration.Errors = errorList;

                    // Step 1: Update Migration IDs
                    XmlDocument migrationXmlDocument;
                    bool usingStaticId;
                    var migrationId = _getMigrationXml(migration, result, logger, fixMetadata, out migrationXmlDocument, out usingStaticId);
                    if (!migrationId.HasValue) {
                        // Not proceeding as it's been logged already (by _getMigrationXml)
                        return;
                    }

                    // Non-null here whenever an ID came back: it is either the parsed header or
                    // XML generated for DeployChanges or by AddMetaData.
                    var xmlElement = migrationXmlDocument.DocumentElement;

                    migration.UsingStaticId = usingStaticId;
                    migration.MigrationId = migrationId.Value;

                    // Step 2: Updating Condition metadata
                    migration.ConditionSql = xmlElement.GetAttribute("Condition");
                    // GetAttribute yields an empty string when the attribute is absent, so
                    // ConditionSql is never null at this point.
                    migration.Condition = TSqlScriptParser.ParseConditionSql(migration.ConditionSql, migration.MigrationFile, logger,
                                                                             migration.SqlDsp,
                                                                             forceContinueOnError,
                                                                             metaDataOnly);

                    // Step 3: Updating Inline dependencies
                    migration.InlineDependencies = xmlElement.GetAttribute("InlineDependencies").Equals("True", StringComparison.InvariantCultureIgnoreCase);
                    // Only a value equal to "True", compared ignoring case, turns this on; "true"
                    // qualifies, while "1" or "yes" leave it off.
                    if (migration.InlineDependencies) {
                        string adaptedScriptText;
                        // Works on rawScriptText, not scriptText, which may be header-only.
                        if (!_tryAdaptScriptTextForInlineDependencies(migration, rawScriptText, out adaptedScriptText, logger)) {
                            // Not continuing as it's been logged already (by this function)
                            return;
                        }

                        // Updating checksum and script parsing (using new content)
                        scriptText = adaptedScriptText;
                        // The checksum is taken over the text after substitution, so rebuilding a
                        // referenced file changes the migration's checksum even when the script
                        // file itself is unchanged.
                        migration.Checksum = MigrationScriptFileHelpers.GetScriptChecksum(scriptText, encoding);
                        migration.RawSql = emptyFile ? "" : scriptText;

                        IList<ParseError> parseErrors;
                        // The script is parsed again so that the stored MigrationScript and Errors
                        // match the substituted text; the header values already read stay as they
                        // are.
                        result = TSqlScriptParser.ParseScript(scriptText, migration.MigrationFile, out parseErrors, logger, sqlDsp, forceContinueOnError);
                        migration.Errors = parseErrors;
                    }

                    // Step 4 : Updating TransactionHandling metadata
                    TransactionHandlingMode transactionHandling;
                    // A TransactionHandling value that is not defined stops the load after
                    // logging. Without a logger it throws, and the general catch below wraps the
                    // exception.
                    if (!_tryGetTransactionHandlingMode(migration, xmlElement, logger, out transactionHandling)) {
                        // Not continuing as it's been logged already (by this function)
                        return;
                    }

                    migration.AutomaticTransactionHandling = transactionHandling == TransactionHandlingMode.Auto;
                    // These validators need the full statement tree, so they are skipped in
                    // metadata-only mode, where the parsed text may be only the header.
                    if (!migration.IsUnparseable && !metaDataOnly) {
                        // Step 5 : Transactional standard enforcement (with Auto mode only)
                        if (migration.AutomaticTransactionHandling) {
                            TransactionalStatementValidator.ValidateTransactionalStatements(result, migration.MigrationFile, logger);
                        }
                        // The default-constraint check runs only when a logger exists, unlike the
                        // transactional check above.
                        if (logger != null) {
                            DefaultConstraintValidator.ValidateDefaultConstraints(result, migration.MigrationFile, logger);
                        }
                    }

                    // Step 6: File name validation
                    if (migration.MigrationType == MigrationType.DeployOnce) {
                        _confirmFileNameValid(migration.MigrationFile, logger);
                    }

                    // Step 7 : Script must contain at least one statement/batch
                    // - but apply only when fully parsing migrations (all except DeployChanges)
                    if (!metaDataOnly && !emptyFile && migration.MigrationType != MigrationType.DeployChanges) {
                        // Skipped for emptyFile, which AddMetaData sets when the file did not
                        // exist before metadata was added.
                        _confirmAtLeastOneBatch(migration.MigrationFile, result, logger);
                    }

                    // True only for a clean metadata-only parse of a real file. A parse with
                    // errors or an empty file is not marked as partly loaded, even though only the
                    // header was parsed.
                    migration.IsMetaDataLoadedOnly = metaDataOnly && !emptyFile && migration.Errors.Count == 0;
                    migration.MigrationScript = result;
            } catch (MigrationMetadataException) { 
                throw;
            } catch (Exception ex) {
                var errorMessage = "Error encountered while parsing migration '" + migration.SubPath + "': " + ex.Message;
                if (logger != null) {
                    logger.LogError(String.Empty, String.Empty, String.Empty, migration.MigrationFile.FullName, 0, 0, 0, 0, errorMessage);
                }
                else {
                    throw new Exception(errorMessage, ex);
                }
            }
        }

        /// <summary>
        /// Fully loads (parses) the migration, e.g. one loaded as metadata only before. Without
        /// loadRawScript the script text is not kept in RawSql. StyleCop checks are not run.
        /// </summary>
        public static void Load(Migration migration, SqlDSP sqlDsp, bool loadRawScript = true, TaskLoggingHelper logger = null, bool generateStyleCopChecks = false, int? index = null) {
            Load(migration, false, false, logger, sqlDsp, false, false, index);
            // Cleared after loading because checksum and parsing still need the text; only the
            // stored copy is dropped.
            if (!loadRawScript) {
                migration.RawSql = String.Empty;
            }
        }

        /// <summary>
        /// An empty or missing attribute counts as valid: the method returns true and leaves the
        /// mode at whatever Enum.TryParse assigns when it fails, which is the enum's zero value.
        /// </summary>
        private static bool _tryGetTransactionHandlingMode(Migration migration, XmlElement documentElement, TaskLoggingHelper logger, out TransactionHandlingMode transactionHandling) {
            var transactionHandlingStr = documentElement.GetAttribute("TransactionHandling");
            // Enum.IsDefined with a string compares names exactly, so "auto" in lower case is
            // rejected while "Auto" passes.
            if (transactionHandlingStr.Length > 0 && !Enum.IsDefined(typeof(TransactionHandlingMode), transactionHandlingStr)) {
                const string error = "Invalid TransactionHandling mode '{0}' specified in '{1}'. Valid modes are Auto and Custom.";
                var errorMessage = String.Format(error, transactionHandlingStr, migration.MigrationFile.Name);
                if (logger != null) {
                    logger.LogError(String.Empty, String.Empty, String.Empty, migration.MigrationFile.FullName, 0, 0, 0, 0, errorMessage);
                    // The out value must be set even on failure. Load returns straight after a
                    // false result, so this Auto is never used there.
                    transactionHandling = TransactionHandlingMode.Auto;
                    return false;
                }
                else {
                    throw new Exception(errorMessage);
                }
            }

            Enum.TryParse(transactionHandlingStr, out transactionHandling);
            return true;
        }

        /// <summary>
        /// Finds the first "&lt;Migration " tag and its first "/&gt;" after it, checks that the tag
        /// alone is well-formed XML, and returns the text from the file start up to and including
        /// "/&gt;". For example, "-- &lt;Migration ID=\"x\" /&gt;\nGO" yields "-- &lt;Migration
        /// ID=\"x\" /&gt;".
        /// </summary>
        private static bool _quickFindMigrationXml(string scriptText, out string migrationXml) {
            migrationXml = null;

            var firstTagIndex = scriptText.IndexOf("<Migration ", StringComparison.Ordinal);
            if (firstTagIndex < 0)
                return false;

            var firstTagEndIndex = scriptText.IndexOf("/>", firstTagIndex, StringComparison.Ordinal);
            // The tag start is always '<', so "/>" cannot be found at firstTagIndex; this test in
            // effect rejects the -1 returned when there is no "/>" at all.
            if (firstTagEndIndex <= firstTagIndex)
                return false;

            // Only the tag itself is validated, from "<Migration " to "/>" inclusive; any comment
            // prefix before it does not have to be XML.
            if (!_isXmlValid(scriptText.Substring(firstTagIndex, firstTagEndIndex - firstTagIndex + 2)))
                return false;

            migrationXml = scriptText.Substring(0, firstTagEndIndex + 2);
            return true;
        }

        /// <summary>
        /// Replaces each quoted placeholder such as "{Foo}" with the contents of the matching file
        /// from migration.ObjFiles, written as a T-SQL binary literal. It reports false only when a
        /// named file cannot be found and a logger is present.
        /// </summary>
        private static bool _tryAdaptScriptTextForInlineDependencies(Migration migration, string scriptText, out string adaptedScriptText, TaskLoggingHelper logger) {
            // Lazy match between a double quote plus '{' and the next '}' plus double quote; group
            // 1 is the file name inside the braces.
            const string pattern = "\"{(.*?)}\"";
            var regex = new Regex(pattern);
            var matchCollection = regex.Matches(scriptText);
            // With no placeholder the script text is used unchanged.
            if (matchCollection.Count == 0) {
                adaptedScriptText = scriptText;
                return true;
            }

            foreach (Match match in matchCollection) {
                var matchFileName = match.Groups[1].Value;

                const int Maximum_Windows_Filepath_Length = 255;
                // Empty names, and names over 255 characters, are skipped, and their placeholder
                // stays in the text unchanged.
                if (matchFileName.Length > 0 && matchFileName.Length <= Maximum_Windows_Filepath_Length) {
                    // Matches the exact file name or the name with ".dll" added, ignoring case, so
                    // "{Foo}" finds Foo.dll; if several files match, the first one in ObjFiles
                    // wins.
                    var matchFile = migration.ObjFiles.FirstOrDefault(file => file.Name.Equals(matchFileName, StringComparison.OrdinalIgnoreCase) || file.Name.Equals(matchFileName + ".dll", StringComparison.OrdinalIgnoreCase));

                    if (matchFile == null) {
                        var message = "Cannot find the file '" + matchFileName + "' specified in '" + migration.MigrationFile.Name + "'. Please check that you have added a reference to the assembly (or project), and that the solution has been built.";
                        if (logger != null) {
                            logger.LogError(string.Empty, string.Empty, string.Empty, migration.MigrationFile.FullName, 0, 0, 0, 0, message);
                            adaptedScriptText = null;
                            return false;
                        } else {
                            throw new Exception(message);
                        }
                    }

                    var bytes = File.ReadAllBytes(matchFile.FullName);
                    // Each byte becomes two hex digits and everything is upper-cased after the
                    // "0x" prefix is added, so bytes 0x1f, 0xa0 become "0X1FA0".
                    var hex = "0x" + string.Concat(bytes.Select(b => b.ToString("x2"))).ToUpper();

                    // Group 0 is the whole match, quotes included, so the surrounding quotes are
                    // passed as part of the text to replace.
                    scriptText = scriptText.ReplaceString(match.Groups[0].Value, hex, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            adaptedScriptText = scriptText;
            return true;
        }

        /// <summary>
        /// Only the first batch is checked; a script whose first batch is empty counts as empty,
        /// even if later batches have statements.
        /// </summary>
        private static void _confirmAtLeastOneBatch(FileInfo scriptFile, TSqlScript script, TaskLoggingHelper logger) {
            // The script always contains at least 1 batch even if that batch is empty.
            if (script.Batches.Count == 0 || script.Batches[0].Statements.Count == 0) {
                var errorMessage = Properties.Resources.EmptyMigrationFileError;
                if (logger != null) {
                    logger.LogError(String.Empty, String.Empty, String.Empty, scriptFile.FullName, 0, 0, 0, 0, errorMessage);
                }
                else {
                    throw new Exception(errorMessage);
                }
            }
        }

        /// <summary>
        /// DeployOnce files must start with a numeric prefix. A prefix such as "0001" passes
        /// int.TryParse, while a null prefix, "abc", or a number beyond the int range fails.
        /// </summary>
        private static void _confirmFileNameValid(FileInfo file, TaskLoggingHelper logger) {
            var filename = file.Name;
            var prefix = MigrationScriptFileHelpers.GetFilePrefix(filename);
            int migrationNumber;
            if (prefix == null || !int.TryParse(prefix, out migrationNumber)) {
                var errorMessage = String.Format(Properties.Resources.InvalidMigrationFilenameError, filename);
                if (logger != null) {
                    logger.LogError(String.Empty, String.Empty, String.Empty, file.FullName, 0, 0, 0, 0, errorMessage);
                }
                else {
                    throw new Exception(errorMessage);
                }
            }
        }

        private static Guid? _getMigrationXml(Migration migration, TSqlFragment result, TaskLoggingHelper logger, bool fixMetadata, out XmlDocument migrationXml, out bool usingStaticdId) {
            Guid? migrationId;
            // A true result with a null ID means an invalid ID was already logged; it is passed
            // back as is, so no fallback is tried.
            if (_readMigrationXmlFromComments(migration, result, logger, out migrationXml, out usingStaticdId, out migrationId))
                return migrationId;

            if (migration.MigrationType == MigrationType.DeployChanges) {
                usingStaticdId = false;
                // we got to create a new ID here
                var newId = GuidUtility.Create(GuidUtility.UrlNamespace,migration.SubPath);
                string xmlText;
                migrationXml = MigrationMetadataGenerator.GenerateMigrationMetadata(newId, out xmlText, true);
                return newId;
            }

            if (fixMetadata) {
                // The ID is set on the migration before AddMetaData, which reads
                // migration.MigrationId to write the header.
                migration.MigrationId = Guid.NewGuid();
                usingStaticdId = true;
                migrationXml = AddMetaData(migration, migration.SqlDsp);
                return migration.MigrationId;
            }

            // The sub-path is written into the message only when there is no logger, because
            // logged errors already carry the file path.
            var errorMessage = "Cannot find Migration Metadata (<Migration /> tag)" +
                               (logger == null ? " in \"" + migration.SubPath + "\"" : "") +               
                               ". Please either restore this information from source control or open the file and click 'Insert migration metadata'.";

            if (logger != null) {
                logger.LogError(String.Empty, String.Empty, String.Empty, migration.MigrationFile.FullName, 0, 0, 0, 0, errorMessage);
                usingStaticdId = false;
                migrationXml = null;
                return null;
            }

            throw new MigrationMetadataException(errorMessage);
        }

        /// <summary>
        /// Checks every single-line and multi-line comment token in file order and stops at the
        /// first header that settles the ID. A header whose ID is empty is skipped unless the
        /// migration is DeployChanges; a header whose ID is not a GUID is reported.
        /// </summary>
        private static bool _readMigrationXmlFromComments(Migration migration, TSqlFragment result, TaskLoggingHelper logger, out XmlDocument migrationXml, out bool usingStaticdId, out Guid? migrationId) {
            // We assume the migrations details are at the top of the file therefore could be in either the first batch 
            // or just before it as comments are not included in batches
            var tokenStream = result.ScriptTokenStream
                .Where(t => t.TokenType == TSqlTokenType.MultilineComment || t.TokenType == TSqlTokenType.SingleLineComment);

            // The flag stays true for any ID taken from a header, including the path-derived one
            // for a DeployChanges header with an empty ID.
            usingStaticdId = true;
            foreach (var token in tokenStream) {
                migrationXml = MigrationXmlReader.FindMigrationXml(token.Text, Log);
                if (migrationXml != null) {
                    // Ensure a valid id was found, else continue
                    Log.Debug("Migration declaration found in " + token.TokenType + " comment: " + migrationXml.OuterXml);


                    // An absent attribute reads as an empty string, so it takes the same path as
                    // ID="".
                    var id = migrationXml.DocumentElement.GetAttribute("ID");

                    if (String.IsNullOrEmpty(id)) {
                        // if this is a DeployChanges migration, make the id a deterministic GUID
                        if (migration.MigrationType == MigrationType.DeployChanges) {
                            migrationId = GuidUtility.Create(GuidUtility.UrlNamespace, migration.SubPath);
                            return true;
                        }
                        // Later comments are still searched, so a second header further down can
                        // supply the ID.
                        continue;
                    }

                    Guid newId;
                    if (Guid.TryParse(id, out newId)) {
                        migrationId = newId;
                        return true;
                    }

                    var errorMessage = "Invalid Migration ID '" + id + "'. Please ensure that the ID a valid Guid.";
                    if (logger != null) {
                        logger.LogError(String.Empty, String.Empty, String.Empty, migration.MigrationFile.FullName, 0, 0, 0, 0, errorMessage);
                        usingStaticdId = false;
                        migrationXml = null;
                        migrationId = null;
                        return true;
                    }
                    
                    throw new MigrationMetadataException(errorMessage);
                }
            }

            usingStaticdId = false;
            migrationXml = null;
            migrationId = null;
            return false;
        }


        /// <summary>
        /// Method responsible for adding migration xml commentary at the top of the script.
        /// </summary>
        /// <param name="migration">Migration file to have metadta added.</param>
        /// <param name="sqlDsp">DSP used for targeting output file.</param>
        /// <param name="automaticTransactionHandling">Decides if transaction handling mode should be marked as Auto (as opposited to Custom).</param>
        /// <returns>Xml content (formatted).</returns>
        public static XmlDocument AddMetaData(Migration migration, SqlDSP sqlDsp, bool automaticTransactionHandling = true) {
            // Existence is recorded before the append call, so the reload below treats a file that
            // did not exist beforehand as empty.
            var existingFile = migration.MigrationFile.Exists;
            var migrationXml = MigrationMetadataAppender.AddMigrationMetadataToScript(migration.MigrationFile, migration.MigrationId, sqlDsp, Log, automaticTransactionHandling);

            // verify migration and immediately populate global inmemory store
            Load(migration, emptyFile: !existingFile, metaDataOnly: false, logger: null, sqlDsp: sqlDsp, forceContinueOnError: true, fixMetadata: false);
            return migrationXml;
        }

        /// <summary>
        /// Any failure while loading, such as an unescaped '&amp;' or a missing closing quote,
        /// makes the string count as invalid.
        /// </summary>
        private static bool _isXmlValid(string xmlString) {
            var xmlDoc = new XmlDocument();
            try {
                xmlDoc.LoadXml(xmlString);
                return true;
            } catch {
                return false;
            }
        }
    }
}

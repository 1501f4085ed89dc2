/*
 * Scans a raw token stream for object references whose first part names a given database, and
 * reports each one as a build error, or throws when no logger is given. The loop tests each
 * identifier followed by a dot against several dotted-name shapes in a fixed order, longer shapes
 * first. It jumps the index past any shape it recognises, so later parts of the same name are not
 * scanned again. Only the database.schema.object and database..object shapes are compared with the
 * database name; the other shapes are skipped without any check. A helper looks backwards so that
 * paths after EXTERNAL NAME are not reported.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Properties;

namespace RenbeDor.TransactSql
{
    public static class TSqlDatabaseReferenceFinder
    {
        /// <summary>
        /// Performs a naive search through the token stream for a reference to a three part database identifier (catalog.schema.object) matching the given databaseName (ignoring leading &amp; trailing identifier quotes)
        /// </summary>
        /// <param name="databaseName">The name of the database to search for</param>
        /// <param name="tokenStream">The token stream to search</param>
        /// <param name="logger">A logger to write build errors to</param>
        /// <param name="migrationFile">The name of the file to use in any message</param>
        public static void SearchForDatabaseReferences(string databaseName, IList<TSqlParserToken> tokenStream, TaskLoggingHelper logger, FileInfo migrationFile)
        {
            // Every shape needs its tokens directly adjacent, so a whitespace or comment token
            // between an identifier and its dot breaks the match.
            for (int tokenIndex = 0; tokenIndex < tokenStream.Count; tokenIndex++)
            {
                var token = tokenStream[tokenIndex];
                switch (token.TokenType)
                {
                    // Scanning ends at the end-of-file token, even if more tokens follow it.
                    case TSqlTokenType.EndOfFile:
                        return;
                } 

                // A final token cannot start a dotted name, so the scan stops here; this also
                // keeps the tokenIndex+1 lookup below in range.
                if (tokenIndex+1 >= tokenStream.Count)
                    return;

                if (    (token.TokenType == TSqlTokenType.Identifier 
                        || token.TokenType == TSqlTokenType.QuotedIdentifier)
                    &&      tokenStream[tokenIndex+1].TokenType == TSqlTokenType.Dot)
                {
                    // Server.database.schema.object, e.g. Srv.Db.dbo.T: seven tokens that are
                    // skipped as a whole, without comparing any part to databaseName.
                    bool hasDoubleDots = tokenIndex + 6 <= tokenStream.Count && 
                        (tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.QuotedIdentifier) && 
                        tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.Dot &&
                        (tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.QuotedIdentifier) && 
                        tokenStream[tokenIndex + 5].TokenType == TSqlTokenType.Dot &&
                        (tokenStream[tokenIndex + 6].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 6].TokenType == TSqlTokenType.QuotedIdentifier);
                    if (hasDoubleDots)
                    {
                        // Moves to the last identifier; the loop's increment then steps past it.
                        tokenIndex += 6;
                        continue;
                    }

                    // Server.database..object, e.g. Srv.Db..T, skipped without a check.
                    bool hasSingleDouble = tokenIndex + 5 <= tokenStream.Count &&
                        (tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.QuotedIdentifier) &&
                        tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.Dot && tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.Dot
                        && (tokenStream[tokenIndex + 5].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 5].TokenType == TSqlTokenType.QuotedIdentifier);
                    if (hasSingleDouble)
                    {
                        tokenIndex += 5;
                        continue;
                    }

                    // Server..schema.object, e.g. Srv..dbo.T, skipped without a check.
                    bool hasSingleDoubleWithLocalServer = tokenIndex + 5 <= tokenStream.Count && tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.Dot &&
                        (tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.QuotedIdentifier) &&
                        tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.Dot && (tokenStream[tokenIndex + 5].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 5].TokenType == TSqlTokenType.QuotedIdentifier);
                    if (hasSingleDoubleWithLocalServer)
                    {
                        tokenIndex += 5;
                        continue;
                    }

                    // Four-part shape with both middle parts empty, e.g. Srv...T, skipped without
                    // a check.
                    bool hasTripleDots = tokenIndex + 4 <= tokenStream.Count &&
                        tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.Dot && tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.Dot &&
                        (tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.QuotedIdentifier);
                    if (hasTripleDots)
                    {
                        tokenIndex += 4;
                        continue;
                    }
                    
                    // Three identifiers joined by two dots, e.g. Db.dbo.T. Because the four-part
                    // shapes are tested first and skipped whole, the Db inside Srv.Db.dbo.T never
                    // reaches this point as a first part.
                    bool is4PartIdentifier = tokenIndex + 4 <= tokenStream.Count && 
                        (tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.QuotedIdentifier) &&
                        tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.Dot &&
                        (tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 4].TokenType == TSqlTokenType.QuotedIdentifier);
                    if (is4PartIdentifier)
                    {
                        // Index of the final identifier, used both as the end of the error span
                        // and as the point where scanning resumes.
                        int startOf4PartDescriptor = tokenIndex + 4;
                        // The unquoted first identifier is compared ignoring case under the
                        // current culture, so [sales].dbo.T matches databaseName "Sales".
                        if (TSqlStringHelpers.UnquoteIdentifier(token.Text).Equals(databaseName, StringComparison.CurrentCultureIgnoreCase)
                            &&!_arePrecedingTokensCLRIdentifiers(tokenStream, tokenIndex))
                        {
                            // For tokens Sales . dbo . Orders, fullReference is "Sales.dbo.Orders"
                            // and trimmedReference is "dbo.Orders", the form without the database
                            // part; both go into the resource message.
                            var fullReference = token.Text + tokenStream[tokenIndex + 1].Text + tokenStream[tokenIndex + 2].Text
                                                + tokenStream[tokenIndex + 3].Text + tokenStream[tokenIndex + 4].Text;

                            var trimmedReference = tokenStream[tokenIndex + 2].Text + tokenStream[tokenIndex + 3].Text +
                                                   tokenStream[tokenIndex + 4].Text;

                            var errorText = string.Format(Resources.ThreePartObjectReferenceValidationError, fullReference, trimmedReference);
                            if (logger != null)
                            {
                                // The span runs from the database identifier to the end of the
                                // last identifier: for Orders at column 20, the end column is 20 +
                                // 6 = 26. With a logger the scan goes on, so every match in the
                                // file is reported.
                                logger.LogError("", "", "", migrationFile.FullName, token.Line, token.Column, tokenStream[startOf4PartDescriptor].Line, tokenStream[startOf4PartDescriptor].Column+tokenStream[startOf4PartDescriptor].Text.Length, errorText);
                            }
                            else
                            {
                                // Without a logger, the first match throws and ends the scan.
                                throw new TSqlValidationException("Error on line " + token.Line + ", column " + token.Column +
                                                  " in migration '" + migrationFile.Name + "': " + errorText);
                            }
                        }
                        // Resuming at the last identifier means that schema.object inside this
                        // name is not scanned again as a new reference.
                        tokenIndex = startOf4PartDescriptor;
                        continue;
                    }

                    // Database..object with the schema left out, e.g. Db..T; here the trimmed form
                    // keeps only the object name.
                    bool is3PartIdentifier = tokenIndex + 3 <= tokenStream.Count &&
                             tokenStream[tokenIndex + 2].TokenType == TSqlTokenType.Dot &&
                             (tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.Identifier || tokenStream[tokenIndex + 3].TokenType == TSqlTokenType.QuotedIdentifier);
                    if (is3PartIdentifier)
                    {
                        int startOf3PartDescriptor = tokenIndex + 3;
                        if (TSqlStringHelpers.UnquoteIdentifier(token.Text).Equals(databaseName, StringComparison.CurrentCultureIgnoreCase)
                            && !_arePrecedingTokensCLRIdentifiers(tokenStream, tokenIndex))
                        {
                            var fullReference = token.Text + tokenStream[tokenIndex + 1].Text + tokenStream[tokenIndex + 2].Text
                                                + tokenStream[tokenIndex + 3].Text;

                            var trimmedReference = tokenStream[tokenIndex + 3].Text;

                            var errorText = string.Format(Resources.ThreePartObjectReferenceValidationError, fullReference, trimmedReference);
                            if (logger != null)
                            {
                                logger.LogError("", "", "", migrationFile.FullName, token.Line, token.Column, tokenStream[startOf3PartDescriptor].Line, tokenStream[startOf3PartDescriptor].Column + tokenStream[startOf3PartDescriptor].Text.Length, errorText);
                            }
                            else
                            {
                                throw new TSqlValidationException("Error on line " + token.Line + ", column " + token.Column +
                                                  " in migration '" + migrationFile.Name + "': " + errorText);
                            }
                        }
                        tokenIndex = startOf3PartDescriptor;
                        continue;
                    }
                    

                } // if: our three or four part descriptor
            }
        }

        /// <summary>
        /// Returns true only when the nearest token before the name, after skipping whitespace and
        /// identifiers spelled NAME in any case, is the EXTERNAL keyword, as in EXTERNAL NAME
        /// Asm.Cls.Method for a CLR routine.
        /// </summary>
        private static bool _arePrecedingTokensCLRIdentifiers(IList<TSqlParserToken> tokenStream, int startIdx)
        {
            // Search backwards, skipping whitespace and the NAME identifier.
            // If the first other token is EXTERNAL, the path belongs to a CLR object or method

            for (int tokenIndex = startIdx - 1; tokenIndex > 0; tokenIndex--)
            {

                var token = tokenStream[tokenIndex];

                switch (token.TokenType)
                {
                    case TSqlTokenType.WhiteSpace:
                        break;
                    // Any other identifier before the name means it is not a CLR path.
                    case TSqlTokenType.Identifier:
                        if (token.Text.Equals("NAME", StringComparison.InvariantCultureIgnoreCase))
                        {
                            break;
                        }
                        return false;
                    // Comment tokens are not skipped, so a comment between EXTERNAL NAME and the
                    // path gives false.
                    default:
                        // check for the CLR function/sp starter
                        return token.TokenType == TSqlTokenType.External;
                }
            }

            // Reaching the start of the stream without a deciding token counts as not CLR.
            return false;
        }
    }
}

/*
 * Scans a parsed token stream for USE statements that name a given database and reports each one
 * as an error. The error goes to the MSBuild task logger when one is given; otherwise the method
 * throws. For each Use token it takes the next token, skipping one whitespace token, and compares
 * an identifier or quoted identifier, with its brackets removed, against the database name,
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace RenbeDor.TransactSql
{
    public static class TSqlUseStatementFinder
    {
        public static void SearchForUseStatements(string databaseName, IList<TSqlParserToken> tokenStream, TaskLoggingHelper logger, FileInfo migrationFile)
        {
            foreach (var token in tokenStream.Where(token => token.TokenType == TSqlTokenType.Use))
            {
                int tokenIndex = tokenStream.IndexOf(token);
                // This ends the whole scan, and only when USE is the last token. Example: Count 5
                // with USE at index 4 gives 6 > 5.
                if (tokenIndex + 2 > tokenStream.Count)
                {
                    return; // Nothing else to see here 
                }
                
                var dbToken = tokenStream[tokenIndex + 1];
                
                // Handle a potential whitespace token (e.g. USE [Test]) - 239 is Whitespace token
                if (dbToken.TokenType == TSqlTokenType.WhiteSpace)
                {
                    dbToken = tokenStream[tokenIndex + 2];
                }

                // Handle a database name in square brackets - 232 is Identifier, 233 is QuotedIdentifier
                if (dbToken.TokenType == TSqlTokenType.Identifier || dbToken.TokenType == TSqlTokenType.QuotedIdentifier)
                {
                    var dbName = TSqlStringHelpers.UnquoteIdentifier(dbToken.Text);
                    // Only the given database name is reported. A USE of any other name, or one
                    // followed by a token that is not an identifier, is passed over.
                    if (dbName.Equals(databaseName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        var message = "This statement (USE [" + dbName +
                                      "]) is not permitted as cross-database object/data modification could occur. " +
                                      "Please use a SQLCMD variable if you wish to alter the execution context, " +
                                      "i.e. USE [$(DatabaseName)]";

                        if (logger != null)
                        {
                            // The reported span runs from the USE keyword to the end of the
                            // database name token.
                            logger.LogError("", "", "", migrationFile.FullName, token.Line, token.Column, dbToken.Line, dbToken.Column + dbToken.Text.Length, message);
                        }
                        else
                        {
                            // Without a logger, the first match throws, so any later USE
                            // statements are not checked.
                            throw new Exception("Error on line " + token.Line + ", column " + token.Column + " in migration '" + migrationFile.Name + "': " + message);
                        }
                    }
                }
            }
        }
    }
}

using System;
using RenbeDor.Entities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace RenbeDor.TransactSql
{
    public static class StatementToLiteralSqlConvertor
    {
        public static string GetLiteralSqlForStatement(TSqlStatement firstStmt)
        {
            var tokenStream = new List<TSqlParserToken>();

            var ignorableTokens = new[]
                {
                    TSqlTokenType.MultilineComment,
                    TSqlTokenType.SingleLineComment,
                    TSqlTokenType.WhiteSpace
                };

            // Go back through tokens adding whitespace and comments to the start
            for (int i = firstStmt.FirstTokenIndex - 1; i >= 0; i--)
            {
                // Preceeding tokens = still part of this batch
                if (ignorableTokens.Contains(firstStmt.ScriptTokenStream[i].TokenType))
                {
                    // insert at head
                    tokenStream.Insert(0, firstStmt.ScriptTokenStream[i]);
                }
                else
                {
                    // Not whitespace/comment, stop
                    break;
                }
            }

            // remove first whitespace token as the SQL is appended with a newLine already
            if (tokenStream.Count > 0 && tokenStream[0].TokenType == TSqlTokenType.WhiteSpace)
                tokenStream.RemoveAt(0);

            // Our actual statement
            for (int i = firstStmt.FirstTokenIndex; i <= firstStmt.LastTokenIndex; i++)
            {
                // The statement's own tokens are copied unchanged, so inner comments and spacing
                // are kept.
                tokenStream.Add(firstStmt.ScriptTokenStream[i]);
            }

            // Go forward, adding whitespace and comments
            for (int i = firstStmt.LastTokenIndex + 1; i < firstStmt.ScriptTokenStream.Count; i++)
            {
                // Following tokens = still part of this batch
                if (ignorableTokens.Contains(firstStmt.ScriptTokenStream[i].TokenType))
                {
                    tokenStream.Add(firstStmt.ScriptTokenStream[i]);
                }
                else
                {
                    // Not whitespace/comment, stop
                    break;
                }
            }

            return _getTokenStreamText(tokenStream);
        }

        /// <summary>
        /// Disposing the StringWriter leaves resultBuilder readable.
        /// </summary>
        private static string _getTokenStreamText(IEnumerable<TSqlParserToken> tokens)
        {
            var resultBuilder = new StringBuilder();
            using (TextWriter textWriter = new StringWriter(resultBuilder))
            {
                foreach (var token in tokens)
                {
                    textWriter.Write(token.Text);
                }
            }

            return resultBuilder.ToString();
        }
    }

}

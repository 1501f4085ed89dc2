/*
 * Strips transaction control, session SET options, USE statements and NOEXEC guard batches from a
 * generated T-SQL script file, then rewrites the file in place. CleanupSql parses the file into a
 * TSqlScript and hands it to _parseZalriLioGeneratedScript. That method collects the unwanted
 * tokens, removes them, and then drops GO separators that the removal left redundant.
 * _addMissingGoStatements then puts a GO before each PRINT token, and the edited token stream is
 * written back over the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.TransactSql;

namespace RenbeDor.SqlCompare
{
    public static class CompareDataScriptCleaner
    {
        /// <summary>
        /// Reads, edits and overwrites scriptFile. If parsing yields no token stream it throws
        /// before anything is written, so the file is left unchanged.
        /// </summary>
        public static void CleanupSql(FileInfo scriptFile, SqlDSP sqlDsp)
        {
            TSqlScript script;
            using (var textReader = new StreamReader(scriptFile.FullName))
            {
                try
                {
                    script = TSqlScriptParser.ParseScriptFragment(textReader, sqlDsp);
                    if (script.ScriptTokenStream == null)
                    {
                        throw new Exception("The generated script contained one or more invalid T-SQL statement(s). " +
                        "Please try de-selecting one or more objects from the change list and attempt to synchronize again.");
                    }
                }
                finally
                {
                    textReader.Close();
                }
            }

            // Removal has to run before GO insertion. Otherwise the GO tokens added before PRINT
            // could be seen as consecutive GOs and deleted again.
            _parseZalriLioGeneratedScript(script);
            
            _addMissingGoStatements(script);

            TSqlWriter.WriteFragmentToFile(script, scriptFile);
        }


        /// <summary>
        /// Works in two passes. First it removes whole statements. Then it scans the shortened
        /// stream for GOs that now repeat.
        /// </summary>
        private static void _parseZalriLioGeneratedScript(TSqlScript script)
        {
            // With no batches there is nothing to match, and the token stream is neither copied
            // nor filtered.
            if (script.Batches.Count == 0)
            {
                return;
            }

            

            IList<TSqlParserToken> toDelete = new List<TSqlParserToken>();
            _cleanupTransactionHandling(script, toDelete);
            // Except compares tokens by object identity and yields distinct results. A token
            // collected twice, for example by a statement match and by a whole-batch match, is
            // still removed only once.
            script.ScriptTokenStream = script.ScriptTokenStream.Except(toDelete).ToList();

            IList<TSqlParserToken> toDeletePost = new List<TSqlParserToken>();
            // This runs only after the first removal, because deleting statements is what leaves
            // GOs with nothing between them. The scan reads only the token stream and no fragment
            // token indexes.
            _cleanupRedundantGoStatements(script, toDeletePost);

            script.ScriptTokenStream = script.ScriptTokenStream.Except(toDeletePost).ToList();
        }

        /// <summary>
        /// Each query adds the full token range of a matching top-level statement to tokenList;
        /// query 6 instead adds the whole batch. Nothing is removed here, so the fragment indexes
        /// stay valid for every query.
        /// </summary>
        private static void _cleanupTransactionHandling(TSqlScript script, IList<TSqlParserToken> tokenList)
        {
            var itemsQuery1 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is BeginTransactionStatement
                              || statement is CommitTransactionStatement
                              || statement is RollbackTransactionStatement
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery1.ToArray())
            {
                _addToListOfTokensFromStatement(item.XactStmt, tokenList);
            }


            // Matches only an IF whose THEN is itself a transaction statement. An IF with a
            // BEGIN...END body that holds a COMMIT is not matched here.
            var itemsQuery2 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is IfStatement && (((IfStatement)statement).ThenStatement is BeginTransactionStatement
                              || ((IfStatement)statement).ThenStatement is CommitTransactionStatement
                              || ((IfStatement)statement).ThenStatement is RollbackTransactionStatement)
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery2.ToArray())
            {
                _addToListOfTokensFromStatement(item.XactStmt, tokenList);
            }

            var itemsQuery3 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is PredicateSetStatement && (((PredicateSetStatement)statement).Options.HasFlag(SetOptions.NoExec)
                              || ((PredicateSetStatement)statement).Options.HasFlag(SetOptions.XactAbort))
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery3.ToArray())
            {
                _addToListOfTokensFromStatement(item.XactStmt, tokenList);
            }


            // NUMERIC_ROUNDABORT alone is enough to match. The other six options match only when
            // one SET lists all of them together, so a lone SET ANSI_NULLS ON stays in the script.
            var itemsQuery4 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is PredicateSetStatement && (((PredicateSetStatement)statement).Options.HasFlag(SetOptions.NumericRoundAbort)
                              || (((PredicateSetStatement)statement).Options.HasFlag(SetOptions.AnsiNulls)
                              && ((PredicateSetStatement)statement).Options.HasFlag(SetOptions.AnsiPadding)
                              && ((PredicateSetStatement)statement).Options.HasFlag(SetOptions.AnsiWarnings)
                              && ((PredicateSetStatement)statement).Options.HasFlag(SetOptions.ArithAbort)
                              && ((PredicateSetStatement)statement).Options.HasFlag(SetOptions.ConcatNullYieldsNull)
                              && ((PredicateSetStatement)statement).Options.HasFlag(SetOptions.QuotedIdentifier)))
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery4.ToArray())
            {
                _addToListOfTokensFromStatement(item.XactStmt, tokenList);
            }

            var itemsQuery5 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is SetTransactionIsolationLevelStatement
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery5.ToArray())
            {
                _addToListOfTokensFromStatement(item.XactStmt, tokenList);
            }

            // An IF whose BEGIN...END block contains SET NOEXEC causes its entire batch to be
            // collected, not just the IF statement.
            var itemsQuery6 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is IfStatement && ((IfStatement)statement).ThenStatement is BeginEndBlockStatement && ((BeginEndBlockStatement)((IfStatement)statement).ThenStatement).StatementList.Statements.Any(z => z is PredicateSetStatement && ((PredicateSetStatement)z).Options.HasFlag(SetOptions.NoExec))
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery6.ToArray())
            {
                _addToListOfTokensFromBatch(item.XactBatch, tokenList);
            }

            var itemsQuery7 = from batch in script.Batches
                              from statement in batch.Statements
                              where statement is UseStatement
                              select new { XactBatch = batch, XactStmt = statement };
            foreach (var item in itemsQuery7.ToArray())
            {
                _addToListOfTokensFromStatement(item.XactStmt, tokenList);
            }
        }

        /// <summary>
        /// The counter counts the GOs seen since the last token that is neither GO nor whitespace.
        /// It starts at 1, so GOs at the very start of the script are treated as repeats.
        /// </summary>
        private static void _cleanupRedundantGoStatements(TSqlScript script, IList<TSqlParserToken> tokenListPost)
        {
            int lastTokenSeenIsGo = 1;

            foreach (var item in script.ScriptTokenStream)
            {
                if (item.TokenType == TSqlTokenType.Go)
                {
                    // Trace for SELECT, ws, GO, ws, GO, ws, INSERT. SELECT sets 0, and the first
                    // GO is kept and raises the count to 1. The whitespace after it is kept
                    // because 1 is not above 1. The second GO is deleted and the count becomes 2.
                    // The whitespace after that is deleted, and INSERT resets the count to 0.
                    if (lastTokenSeenIsGo >= 1)
                    {
                        tokenListPost.Add(item);
                    }
                    lastTokenSeenIsGo++;
                }

                else if (item.TokenType == TSqlTokenType.WhiteSpace)
                {
                    if (lastTokenSeenIsGo > 1)
                    {
                        tokenListPost.Add(item);
                    }
                }
                else
                {
                    // Any other token type, comments included, resets the count, so a GO after a
                    // comment is kept.
                    lastTokenSeenIsGo = 0;
                }
            }            
        }

        /// <summary>
        /// For every PRINT token, inserts a GO and a CRLF just before it. PRINT then starts a new
        /// batch on its own line.
        /// </summary>
        private static void _addMissingGoStatements(TSqlScript script)
        {            
            var items = from tk in script.ScriptTokenStream 
                        where tk.TokenType == TSqlTokenType.Print
                        select tk;
            
            // ToList takes a snapshot first. Otherwise inserting into ScriptTokenStream while the
            // deferred query enumerates it would throw.
            foreach (var item in items.ToList())
            {
                // The index is looked up again for each PRINT, because earlier insertions have
                // shifted the positions of later tokens.
                int index = script.ScriptTokenStream.IndexOf(item);
                script.ScriptTokenStream.Insert(index, new TSqlParserToken(TSqlTokenType.Go, "GO"));
                script.ScriptTokenStream.Insert(index+1, new TSqlParserToken(TSqlTokenType.WhiteSpace, "\r\n"));
            }
        }

        /// <summary>
        /// The token range is inclusive at both ends. It is read from the batch's own
        /// ScriptTokenStream, which is why this must run before the script's stream is replaced.
        /// </summary>
        private static void _addToListOfTokensFromBatch(TSqlBatch batch, IList<TSqlParserToken> tokenList)
        {
            for (int i = batch.FirstTokenIndex; i <= batch.LastTokenIndex; i++)
            {
                tokenList.Add(batch.ScriptTokenStream[i]);
            }
        }

        /// <summary>
        /// Uses the same inclusive range logic as _addToListOfTokensFromBatch, but is limited to
        /// one statement's tokens.
        /// </summary>
        private static void _addToListOfTokensFromStatement(TSqlStatement stmt, IList<TSqlParserToken> tokenList)
        {
            for (int i = stmt.FirstTokenIndex; i <= stmt.LastTokenIndex; i++)
            {
                tokenList.Add(stmt.ScriptTokenStream[i]);
            }
        }
    }
}

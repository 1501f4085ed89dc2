using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;

namespace RenbeDor.TransactSql
{
    /// <summary>
    /// The TSqlScriptParser is the single point of truth in SR DevOps Edition for parsing T-SQL statements for correctness.
    /// This will always be used by any functionality in RenbeDor that require SQL to be parsed to a TSqlScript instance.
    /// Any recognition issues with SQL syntax should be fixed here.
    /// </summary>
    public static class TSqlScriptParser
    {
        /// <summary>
        /// Parser a stream of T-SQL to a TSqlScript instance.
        /// </summary>
        /// <param name="reader">The stream input containing the SQL.</param>
        /// <param name="sqlDsp">The SQL Server version to parse against.</param>
        /// <returns></returns>
        public static TSqlScript ParseScriptFragment(TextReader reader, SqlDSP sqlDsp)
        {
            IList<ParseError> errors;
            // Parse errors are discarded here and never thrown. The result is null if the parser
            // returns anything other than a TSqlScript.
            return _getParser(sqlDsp).Parse(reader, out errors) as TSqlScript;
        }

        /// <summary>
        /// Creates a default empty TSqlScript instance.
        /// </summary>
        /// <param name="sqlDsp">The SQL Server version to determine parser on.</param>
        /// <returns></returns>
        public static TSqlScript CreateEmptyScript(SqlDSP sqlDsp)
        {
            IList<ParseError> errors;
            // The file name only labels error messages. No logger and no force flag are passed, so
            // any parse error would throw.
            return ParseScript(string.Empty, new FileInfo("DummyScript.sql"), out errors, null, sqlDsp, false);
        }

        /// <summary>
        /// A new parser is built on every call, and the first argument turns quoted identifiers on.
        /// Both Azure values share the 130 parser with the Azure engine type.
        /// </summary>
        private static TSqlParser _getParser(SqlDSP sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDSP.Sql90:
                    return new TSql90Parser(true);
                case SqlDSP.Sql100: 
                    return new TSql100Parser(true);
                case SqlDSP.Sql110: 
                    return new TSql110Parser(true);
                case SqlDSP.Sql120: 
                    return new TSql120Parser(true);
                case SqlDSP.Sql130:
                    return new TSql130Parser(true);
                case SqlDSP.SqlAzure: 
                    return new TSql130Parser(true, SqlEngineType.SqlAzure);
                case SqlDSP.SqlAzureV12:
                    return new TSql130Parser(true, SqlEngineType.SqlAzure);
                default:
                    // Any SqlDSP value not listed above throws rather than falling back to a
                    // default parser.
                    throw new Exception("Unsupported SQL Version in parser request (" + sqlDsp);
            }
        }

        /// <summary>
        /// Parse a T-SQL statement.
        /// </summary>
        /// <param name="scriptText">The T-SQL statement.</param>
        /// <param name="sqlDsp">The SQL Server version to parse against.</param>
        /// <param name="scriptFullPath">Optional script file name for error reporting.</param>
        /// <returns></returns>
        public static TSqlScript ParseScript(string scriptText, SqlDSP sqlDsp, string scriptFullPath = "TempFile.sql")
        {
            IList<ParseError> errors;
            // No logger and no force flag are passed, so any parse error throws.
            return ParseScript(scriptText, new FileInfo(scriptFullPath), out errors, null, sqlDsp, false);
        }

        /// <summary>
        /// Parse a T-SQL statement.
        /// </summary>
        /// <param name="scriptText">The T-SQL statement.</param>
        /// <param name="scriptFile">The script file reference.</param>
        /// <param name="errors">T-SQL parser errors.</param>
        /// <param name="logger"></param>
        /// <param name="sqlDsp">The SQL Server version to parse against.</param>
        /// <param name="forceContinueOnError">If true, the parser will just echo any errors as warnings, rather than throw an exception.</param>
        /// <returns></returns>
        public static TSqlScript ParseScript(string scriptText, FileInfo scriptFile, out IList<ParseError> errors, TaskLoggingHelper logger, SqlDSP sqlDsp, bool forceContinueOnError)
        {
            // Passing a logger is enough to stop the throw. Errors are then logged and the parsed
            // result is still returned.
            bool continueOnError = forceContinueOnError || (logger != null);

            TSqlScript parsed;
            var parser = _getParser(sqlDsp);

            using (var stringReader = new StringReader(scriptText))
            {
                parsed = (TSqlScript)parser.Parse(stringReader, out errors);

                if (errors.Count > 0) 
                {
                    var errorMessage = new StringBuilder();
                    foreach (var error in errors)
                    {
                        var errorText = string.Format("Sql Parser error in '{0}': {1}", scriptFile.FullName, error.Message);

                        if (logger != null)
                        {
                            // The error position is given as both the start and the end of the
                            // reported span.
                            logger.LogError("", "", "", scriptFile.FullName, error.Line, error.Column, error.Line, error.Column, error.Message);
                        }

                        errorMessage.Append(errorText);
                    }

                    // The throw comes only after every error has been appended, so the message
                    // covers all of them.
                    if (!continueOnError)
                    {
                        throw new Exception(errorMessage.ToString());
                    }
                }
            }

            // When errors were tolerated, this may be a script that still holds parse errors.
            return parsed;
        }


        /// <summary>
        /// Converts a conditional statement to a BooleanExpression.
        /// Throws exception with comprehensive error information if SQL cannot be successfully parsed, meaning this can be used to validate parsing for migration hooks.
        /// </summary>
        /// <param name="conditionSql">The condition SQL.</param>
        /// <param name="migrationFile">The Migration file that contains the condition (for error reporting purposes).</param>
        /// <param name="logger"></param>
        /// <param name="sqlDsp">The SQL Server version to parse against.</param>
        /// <param name="forceContinueOnError">If true, the parser will just echo any errors as warnings, rather than throw an exception.</param>
        /// <param name="metaDataOnly"></param>
        /// <returns>The BooleanExpression.</returns>
        public static BooleanExpression ParseConditionSql(string conditionSql, FileInfo migrationFile, TaskLoggingHelper logger, SqlDSP sqlDsp, bool forceContinueOnError, bool metaDataOnly)
        {
            // A null return means the migration has no SQL condition to evaluate.
            if (metaDataOnly || String.IsNullOrEmpty(conditionSql)) return null;    //Migration condition isn't SQL

            IList<ParseError> errors = null;
            try
            {
                // The condition is wrapped in an IF statement so that a bare predicate parses as a
                // full statement, and the IF predicate is then taken back out. For "1 = 1" the
                // parsed text is "IF (1 = 1) BEGIN PRINT 'Dummy then'; END". Error columns on the
                // first line therefore sit four places right of the condition's own columns. The
                // logger is not passed on, so errors throw unless forceContinueOnError is set.
                var parsedConditionFragment = (IfStatement)ParseScript(string.Format("IF ({0}) BEGIN PRINT 'Dummy then'; END", conditionSql), migrationFile, out errors, null, sqlDsp, forceContinueOnError).Batches.First().Statements.First();
                // This is reached with errors only when forceContinueOnError is set, and then null
                // is returned.
                if (errors.Count > 0 && logger != null)
                {
                    foreach (var error in errors)
                    {
                        logger.LogWarning("", "", "", migrationFile.FullName, error.Line, error.Column, error.Line, error.Column, string.Format("Migration Condition property failed to parse ({0}). T-SQL error: {1}", conditionSql, error.Message));
                    }
                }
                if (errors.Count == 0 && parsedConditionFragment != null)
                {
                    return parsedConditionFragment.Predicate; //Predicate = BooleanExpression
                }
                return null;
            }
            catch (Exception ex)
            {
                var errorText = ex.Message;
                var lineno = 0;
                var column = 0;

                // Errors stay null or empty when the failure came before parsing, from the cast,
                // or from an empty batch list. In that case the exception text and position 0,0
                // are reported.
                if (errors != null && errors.Count > 0)
                {
                    errorText = errors[0].Message;
                    lineno = errors[0].Line;
                    column = errors[0].Column;
                }

                var errorMessage = string.Format("Migration Condition property failed to parse ({0}). T-SQL error: {1}", conditionSql, errorText);
                // With a logger the failure is logged and null is returned. Without one it is
                // rethrown with the condition text.
                if (logger != null)
                {
                    logger.LogError("", "", "", migrationFile.FullName, lineno, column, lineno, column, errorMessage);
                }
                else
                {
                    throw new Exception(errorMessage);
                }
            }
            return null;
        }
    }
}

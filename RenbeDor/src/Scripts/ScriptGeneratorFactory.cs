/*
 * Maps a SqlDSP target value to a ScriptDom SQL script generator and can optionally configure that
 * generator for compact output. GetSqlScriptGeneratorWithOptions calls GetScriptGenerator to
 * choose the generator class, then sets formatting options on that same instance. The generator's
 * SqlVersion option is set separately from its class, through SqlVersionFactory, so the two are
 * chosen by different code. Turning the alignment and multiline options off keeps clauses and
 * lists on fewer lines.
 */
using System;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;

namespace RenbeDor.Scripts
{
    public static class ScriptGeneratorFactory
    {
        /// <summary>
        /// Returns a script generator with options that are useful for debugging.
        /// </summary>
        public static SqlScriptGenerator GetSqlScriptGeneratorWithOptions(SqlDSP sqlDSP)
        {
            // An unsupported SqlDSP throws here, before any options are set.
            var generator = GetScriptGenerator(sqlDSP);

            // Formatting options
            generator.Options.IncludeSemicolons = true;
            // This comes from SqlVersionFactory, not from the generator class chosen in
            // GetScriptGenerator.
            generator.Options.SqlVersion = SqlVersionFactory.GetSqlVersion(sqlDSP);

            //This turns off any list/clause alignment as we'll never be upserting code.
            generator.Options.AlignClauseBodies = false;
            generator.Options.AlignColumnDefinitionFields = false;
            generator.Options.AlignSetClauseItem = false;
            generator.Options.MultilineInsertSourcesList = false;
            generator.Options.MultilineInsertTargetsList = false;
            generator.Options.MultilineSelectElementsList = false;
            generator.Options.MultilineSetClauseItems = false;
            generator.Options.MultilineViewColumnsList = false;
            generator.Options.MultilineWherePredicatesList = false;
            generator.Options.NewLineBeforeCloseParenthesisInMultilineList = false;
            generator.Options.NewLineBeforeFromClause = false;
            generator.Options.NewLineBeforeGroupByClause = false;
            generator.Options.NewLineBeforeHavingClause = false;
            generator.Options.NewLineBeforeJoinClause = false;
            generator.Options.NewLineBeforeOffsetClause = false;
            generator.Options.NewLineBeforeOpenParenthesisInMultilineList = false;
            generator.Options.NewLineBeforeOrderByClause = false;
            generator.Options.NewLineBeforeOutputClause = false;
            generator.Options.NewLineBeforeWhereClause = false;
            // Indentation is two spaces per level. IndentSetClause is off, so SET clause items get
            // no extra indentation.
            generator.Options.IndentationSize = 2;
            generator.Options.IndentSetClause = false;

            return generator;
        }

        public static SqlScriptGenerator GetScriptGenerator(SqlDSP sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDSP.Sql90:
                    return new Sql90ScriptGenerator();
                case SqlDSP.Sql100:
                    return new Sql100ScriptGenerator();
                // SqlAzure, Sql110 and SqlAzureV12 all fall through to the same 110 generator.
                case SqlDSP.SqlAzure:
                case SqlDSP.Sql110:
                case SqlDSP.SqlAzureV12:
                    return new Sql110ScriptGenerator();
                case SqlDSP.Sql120:
                    return new Sql120ScriptGenerator();
                case SqlDSP.Sql130:
                    return new Sql130ScriptGenerator();
                // Any SqlDSP value not listed above, including values that are newer than Sql130,
                // throws here.
                default:
                    throw new Exception("Unsupported SQL Version in script generator request (" + sqlDsp);
            }
        }
    }
}

/*
 * Builds ScriptDom syntax-tree nodes directly, so callers can assemble T-SQL statements without
 * parsing text. Small helpers create literals, identifiers and variable references. Larger
 * builders put these together, for example an IF DB_NAME() != check that wraps either a USE or a
 * RAISERROR. CreateSingleStatementBatch and CreateStatementList wrap one statement for places that
 * need a batch or a statement list.
 */
using System;
using RenbeDor.Entities;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace RenbeDor.TransactSql
{
    public static class TSqlStatementFactory
    {
        public static StringLiteral CreateStringLiteral(string value)
        {
            var stringLiteral = new StringLiteral();
            stringLiteral.Value = value;
            return stringLiteral;
        }

        public static IntegerLiteral CreateIntegerLiteral(int value)
        {
            var integerLiteral = new IntegerLiteral();
            // ScriptDom literals hold their value as text, so the integer is stored as its string
            // form; 16 becomes "16".
            integerLiteral.Value = value.ToString();
            return integerLiteral;
        }

        public static VariableReference CreateVariableReference(string variableName)
        {
            return new VariableReference { Name = variableName };
        }

        /// <summary>
        /// For "Shop", produces IF DB_NAME() != 'Shop' followed by USE [Shop] when
        /// canChangeDatabase is true, or by a RAISERROR with severity 16 and state 127 when it is
        /// false. A script run against another database therefore either switches to the expected
        /// one or raises an error.
        /// </summary>
        public static TSqlStatement CreateUseStatement(string databaseName, bool canChangeDatabase)
        {

            TSqlStatement nestedStatement;
            if (canChangeDatabase)
            {
                nestedStatement = new UseStatement { DatabaseName = new Identifier { QuoteType = QuoteType.SquareBracket, Value = databaseName } };
            }
            else
            {
                nestedStatement = CreateRaiseErrorStatement("Incorrect database context. Please check the connection details to ensure that this deployment package matches the target database. To force deployment, override the DatabaseName variable.", 16, 127);
            }

            return _createIfDatabaseStatement(databaseName, nestedStatement);
        }
        public static FunctionCall CreateFunctionCall(string functionName)
        {
            var functionCall = new FunctionCall();

            var identifier = new Identifier();
            identifier.Value = functionName;
            functionCall.FunctionName = identifier;
            return functionCall;
        }

        public static IfStatement CreateTranCountIfStmt()
        {
            var tranCountIfStatement = new IfStatement();
            var tranCountPredicate = new BooleanComparisonExpression();
            tranCountPredicate.ComparisonType = BooleanComparisonType.GreaterThan;
            tranCountPredicate.FirstExpression = CreateVariableReference("@@TRANCOUNT");
            tranCountPredicate.SecondExpression = CreateIntegerLiteral(0);
            tranCountIfStatement.Predicate = tranCountPredicate;
            return tranCountIfStatement;
        }
        /// <summary>
        /// The second and third arguments become RAISERROR's severity and state, written as integer
        /// literals.
        /// </summary>
        public static RaiseErrorStatement CreateRaiseErrorStatement(string errorString, int errorType, int errorSubType)
        {
            return new RaiseErrorStatement()
            {
                FirstParameter = CreateStringLiteral(errorString),
                SecondParameter = CreateIntegerLiteral(errorType),
                ThirdParameter = CreateIntegerLiteral(errorSubType)
            };
        }
        public static PrintStatement CreatePrintStatement(string printString)
        {
            var printStatement = new PrintStatement();
            printStatement.Expression = CreateStringLiteral(printString);
            return printStatement;
        }

        private static IfStatement _createIfDatabaseStatement(string databaseName, TSqlStatement thenStatement)
        {
            var ifDbStatement = new IfStatement();
            var ifDbPredicate = new BooleanComparisonExpression();
            // NotEqualToExclamation selects the != spelling rather than <>.
            ifDbPredicate.ComparisonType = BooleanComparisonType.NotEqualToExclamation;
            ifDbPredicate.FirstExpression = CreateFunctionCall("DB_NAME");
            ifDbPredicate.SecondExpression = CreateStringLiteral(databaseName);
            ifDbStatement.Predicate = ifDbPredicate;
            ifDbStatement.ThenStatement = thenStatement;
            return ifDbStatement;
        }

        /// <summary>
        /// Creates an Identifier
        /// </summary>
        /// <param name="value">Identifier text</param>
        /// <param name="quoteType">Quote type - let this be NotQuoted if the identifier needs no quotes</param>
        public static Identifier CreateIdentifier(string value, QuoteType quoteType)
        {
            return new Identifier { Value = value, QuoteType = quoteType };
        }

        public static TSqlBatch CreateSingleStatementBatch(TSqlStatement stmt)
        {
            var batch = new TSqlBatch();
            batch.Statements.Add(stmt);
            return batch;

        }
        /// <summary>
        /// Declared as an extension method, so it can be called as stmt.CreateStatementList(); the
        /// list holds only that statement.
        /// </summary>
        public static StatementList CreateStatementList(this TSqlStatement stmt)
        {
            var stmtList = new StatementList();
            stmtList.Statements.Add(stmt);
            return stmtList;

        }
    }   
}

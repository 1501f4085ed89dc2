/*
 * Builds the batch that decides at deploy time whether a baseline must be recorded. It fills
 * resource SQL templates with the migration log schema and table names, parses them, and copies
 * the statements of the single resulting batch into a new batch. It then builds a conditional
 * block from CreateBaselineRequiredIfStatement and appends it last. With baseline migrations, that
 * block prints and inserts a log row for each one. With none, it raises an error unless the
 * ForceDeployWithoutBaseline sqlcmd variable equals "True".
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Migrations;
using RenbeDor.Properties;
using RenbeDor.Entities;
using RenbeDor.TransactSql;

namespace RenbeDor.Baseline
{
    public static class BaselineStatementFactory
    {
        public static TSqlBatch CreateBaseline(ICollection<Migration> packageBaselineList, bool markAsImported, DatabaseProjectSettings settings, SqlDSP sqlDsp)
        {
            // The two inner formatted strings fill the placeholders of the outer template, so the
            // outer template must contain exactly as many placeholders as are supplied here.
            var isBaselineAlreadySetBitBatch = TSqlScriptParser.ParseScript(string.Format(Resources.SqlBaselineRequiredSetBit, 
                                                string.Format(Resources.SqlHasAnyNewUserObjects, settings.MigrationLogTableName), 
                                                string.Format(Resources.SqlBaselineRequiredCondition, settings.MigrationLogSchemaName, settings.MigrationLogTableName)),
                                                sqlDsp, "TempFile.sql");            

            // The copy below reads only Batches[0]; a template split into several batches (for
            // example by a GO separator) would lose statements, and zero batches would make the
            // index fail, so any other count throws.
            if (isBaselineAlreadySetBitBatch.Batches.Count != 1)
            {
                throw new Exception(String.Format("Irregular number of batches found in baseline conditional SQL: {0}, should be 1.", isBaselineAlreadySetBitBatch.Batches.Count));
            }

            var baselineBatch = new TSqlBatch();

            // Statements are copied one by one because the batch exposes them as a list property.
            foreach (TSqlStatement statement in isBaselineAlreadySetBitBatch.Batches[0].Statements)
            {
                baselineBatch.Statements.Add(statement);
            }

            // This batch is only a holder; its statements are moved into a StatementList below,
            // since the conditional block takes a StatementList rather than a batch.
            var baselineStatementBatch = new TSqlBatch();

            // A null list and an empty list both take the else branch that demands a baseline or a
            // force flag.
            if (packageBaselineList != null && packageBaselineList.Count != 0)
            {
                foreach (Migration migration in packageBaselineList)
                {
                    PrintStatement baselineStatement = TSqlStatementFactory.CreatePrintStatement("----- baselined: " + migration.SubPath + " (marked as deployed) -----");
                    baselineStatementBatch.Statements.Add(baselineStatement);
                    // Each print is followed by its own insert, so the deploy output shows which
                    // migration each log row belongs to.
                    InsertStatement baselineInsertStatement = migration.CreateMigrationLogInsertStatement(settings.MigrationLogSchemaName,
                                                                    settings.MigrationLogTableName, sqlDsp, settings.DeployOnceUseSemver, false, null, markAsImported);
                    baselineStatementBatch.Statements.Add(baselineInsertStatement);
                }
            }
            else
            {
                var ifForceDeployStatement = new IfStatement();
                var forceDeployBooleanComparisonExpression = new BooleanComparisonExpression();
                ifForceDeployStatement.Predicate = forceDeployBooleanComparisonExpression;
                // NotEqualToExclamation renders as !=, giving '$(ForceDeployWithoutBaseline)' !=
                // 'True'; after sqlcmd substitutes True the comparison is false and no error is
                // raised, while any other value raises it.
                forceDeployBooleanComparisonExpression.ComparisonType = BooleanComparisonType.NotEqualToExclamation;
                forceDeployBooleanComparisonExpression.FirstExpression = TSqlStatementFactory.CreateStringLiteral("$(ForceDeployWithoutBaseline)");
                forceDeployBooleanComparisonExpression.SecondExpression = TSqlStatementFactory.CreateStringLiteral("True");
                RaiseErrorStatement raiseErrorStatement = TSqlStatementFactory.CreateRaiseErrorStatement("A baseline has not been set for this project, however pre-existing objects have been found in this database. Please set a baseline in the Visual Studio Project Settings, or set ForceDeployWithoutBaseline=True to continue deploying without a baseline.", 16, 127);
                // A single statement needs no BEGIN/END block as the THEN branch.
                ifForceDeployStatement.ThenStatement = raiseErrorStatement;
                baselineStatementBatch.Statements.Add(ifForceDeployStatement);
            }

            var baselineRequiredStatementList = new StatementList();
            foreach (TSqlStatement statement in baselineStatementBatch.Statements)
            {
                baselineRequiredStatementList.Statements.Add(statement);
            }

            // Appended after the template's statements so that they run before this conditional
            // block is evaluated.
            baselineBatch.Statements.Add(MigrationExpressionFactory.CreateBaselineRequiredIfStatement(baselineRequiredStatementList));

            return baselineBatch;
        }
    }
}

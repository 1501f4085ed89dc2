/*
 * Builds the single-row INSERT that records one migration in the migration log table, as a
 * ScriptDom syntax tree rather than as text. The method maps the caller's table name, dialect,
 * deploy outcome and script identity to nine columns and nine values in matching order. It turns
 * the deployed and imported flags into a stored state and, when a condition is given, wraps that
 * state in a CASE evaluated when the script runs. The date, the user and the release version are
 * left as SQL expressions, so they are filled in at execution rather than at generation.
 */
using System;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.TransactSql;

namespace RenbeDor.Migrations
{
   public static class MigrationLogStatementGenerator
    {
        public static InsertStatement CreateMigrationLogInsertStatement(string migrationLogSchemaName,
            string migrationLogTableName, SqlDSP sqlDsp, bool deployed, BooleanExpression migrationCondition,
            bool markAsImported, Guid migrationId, string checksum, string scriptFilename, SemVersion version)
        {
            // Deployed outranks imported: deployed=true with markAsImported=true still stores
            // Deployed, and NotDeployed is stored only when both are false.
            short flag;
            if (deployed)
            {
                flag = (short)MigrationDeployState.Deployed;
            }
            else if (markAsImported)
            {
                flag = (short)MigrationDeployState.Imported;
            }
            else
            {
                flag = (short)MigrationDeployState.NotDeployed;
            }

             // Only the six listed dialects get SYSDATETIME; every other SqlDSP value falls back
             // to GETDATE.
             string getDateFunctionName = (sqlDsp == SqlDSP.Sql100 || sqlDsp == SqlDSP.Sql110 || sqlDsp == SqlDSP.Sql120 || sqlDsp == SqlDSP.Sql130 || sqlDsp == SqlDSP.SqlAzure || sqlDsp == SqlDSP.SqlAzureV12) ? "SYSDATETIME" : "GETDATE";

            InsertStatement insertStatement = new InsertStatement();
            NamedTableReference namedTableReference = new NamedTableReference
            {
                SchemaObject = MigrationExpressionFactory.CreateCompletedBatchesSchemaObjectName(
                    migrationLogSchemaName, migrationLogTableName)
            };

            insertStatement.InsertSpecification = new InsertSpecification {Target = namedTableReference};
            // The column order must match the values added to rowValue below one for one; changing
            // one list without the other shifts each later value into the wrong column.
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("migration_id"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("script_checksum"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("script_filename"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("complete_dt"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("applied_by"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("deployed"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("version"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("package_version"));
            insertStatement.InsertSpecification.Columns.Add(
                MigrationExpressionFactory.CreateColumnReferenceExpression("release_version"));

            ValuesInsertSource valuesInsertSource = new ValuesInsertSource();
            RowValue rowValue = new RowValue();
            rowValue.ColumnValues.Add(MigrationExpressionFactory.CreateMigrationIdExpression(migrationId));
            rowValue.ColumnValues.Add(TSqlStatementFactory.CreateStringLiteral(checksum));
            rowValue.ColumnValues.Add(TSqlStatementFactory.CreateStringLiteral(scriptFilename));
            // The timestamp and the login are emitted as expressions, so the server supplies them
            // when the INSERT executes.
            rowValue.ColumnValues.Add(TSqlStatementFactory.CreateFunctionCall(getDateFunctionName));
            rowValue.ColumnValues.Add(TSqlStatementFactory.CreateVariableReference("SYSTEM_USER"));

            // A literal state is written when the migration is not deployed or no condition was
            // supplied. Otherwise the value is CASE WHEN condition THEN Deployed ELSE NotDeployed
            // END, so a deployed migration whose condition is false at run time is still logged as
            // NotDeployed.
            if (deployed == false || migrationCondition == null)
            {
                rowValue.ColumnValues.Add(TSqlStatementFactory.CreateIntegerLiteral(flag));
            }
            else
            {
                SearchedCaseExpression migrationNotDeployedCondition = new SearchedCaseExpression();
                SearchedWhenClause thenMigrationWasDeployed = new SearchedWhenClause();
                thenMigrationWasDeployed.WhenExpression = migrationCondition;
                thenMigrationWasDeployed.ThenExpression = TSqlStatementFactory.CreateIntegerLiteral(flag);
                migrationNotDeployedCondition.ElseExpression = TSqlStatementFactory.CreateIntegerLiteral((int)MigrationDeployState.NotDeployed);
                migrationNotDeployedCondition.WhenClauses.Add(thenMigrationWasDeployed);
                rowValue.ColumnValues.Add(migrationNotDeployedCondition);
            }

            // A missing version is stored as NULL rather than as an empty string.
            if(version != null)
            {
                rowValue.ColumnValues.Add(TSqlStatementFactory.CreateStringLiteral(version.ToString()));
            }
            else
            {
                rowValue.ColumnValues.Add(new NullLiteral());
            }

            // This produces CASE '$(ReleaseVersion)' WHEN '' THEN NULL ELSE '$(ReleaseVersion)'
            // END, so once the variable is substituted, an empty release version is logged as
            // NULL.
            SimpleCaseExpression releaseVersionExpression = new SimpleCaseExpression();
            releaseVersionExpression.InputExpression = TSqlStatementFactory.CreateStringLiteral("$(ReleaseVersion)");
            SimpleWhenClause releaseVersionEmpty = new SimpleWhenClause();
            releaseVersionEmpty.WhenExpression = TSqlStatementFactory.CreateStringLiteral("");
            releaseVersionEmpty.ThenExpression = new NullLiteral();
            releaseVersionExpression.WhenClauses.Add(releaseVersionEmpty);
            releaseVersionExpression.ElseExpression = TSqlStatementFactory.CreateStringLiteral("$(ReleaseVersion)");

            // The package version is added before the release version CASE, even though the CASE
            // is built first, which keeps the values in column order.
            rowValue.ColumnValues.Add(TSqlStatementFactory.CreateStringLiteral("$(PackageVersion)"));
            rowValue.ColumnValues.Add(releaseVersionExpression);

            valuesInsertSource.RowValues.Add(rowValue);

            insertStatement.InsertSpecification.InsertSource = valuesInsertSource;
            return insertStatement;
        }
    }
}

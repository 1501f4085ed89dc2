/*
 * Builds ScriptDom T-SQL syntax trees that guard migration statements by checking a migration log
 * table for the migration's id. Every guard rests on one predicate built by
 * _createMigrationExistsPredicate: EXISTS (SELECT 1 FROM [$(DatabaseName)].[schema].[table] WHERE
 * migration_id = CAST('guid' AS UNIQUEIDENTIFIER) ...), optionally also matching script_checksum.
 * The "not executed" builders wrap it in NOT, and the "already executed" builder uses it directly.
 * A migration condition, when given, is nested inside the NOT EXISTS guard. Every then branch goes
 * through GetStatementBlockIfNeeded, so a single statement stays bare and anything else becomes a
 * BEGIN...END block.
 */
using System;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.TransactSql;

namespace RenbeDor.Migrations
{
    public static class MigrationExpressionFactory
    {
        /// <summary>
        /// Produces a one-part, square-bracket quoted column reference such as [migration_id], with
        /// no table or schema prefix.
        /// </summary>
        public static ColumnReferenceExpression CreateColumnReferenceExpression(string columnName)
        {
            var columnReference = new ColumnReferenceExpression
                {
                    MultiPartIdentifier = new MultiPartIdentifier()
                };
            columnReference.MultiPartIdentifier.Identifiers.Add(TSqlStatementFactory.CreateIdentifier(columnName, QuoteType.SquareBracket));
            return columnReference;
        }

        /// <summary>
        /// Picks the guard shape from migrationCondition: null gives a plain NOT EXISTS check, and
        /// anything else gives a NOT EXISTS check with the condition nested inside. migrationPath,
        /// migrationConditionSql and firstBatch only matter for the conditional form.
        /// </summary>
        public static IfStatement CreateMigrationNotExecutedIfStatement(MigrationType migrationType, Guid migrationId,
            string migrationPath, BooleanExpression migrationCondition, string migrationConditionSql, SqlDSP sqlDsp, string scriptChecksum,
            StatementList thenStatements, string migrationLogSchemaName, string migrationLogTableName, bool firstBatch)
        {
            // With no condition the path, condition SQL and firstBatch flag are dropped, since
            // there is nothing to print about.
            if (migrationCondition == null)
                return CreateMigrationNotExecutedIfStatement(migrationType, migrationId, scriptChecksum, thenStatements, migrationLogSchemaName, migrationLogTableName);

            return _createConditionalIfMigrationNotExecutedStatement(migrationType, migrationId, migrationPath, migrationCondition, migrationConditionSql, scriptChecksum,
                thenStatements, migrationLogSchemaName, migrationLogTableName, firstBatch);
        }

        /// <summary>
        /// Builds IF NOT EXISTS(log row for this id) with thenStatements as the body.
        /// allowMigrationChanges is passed as false, but a DeployChanges migration still compares
        /// the checksum because the predicate helper forces it.
        /// </summary>
        public static IfStatement CreateMigrationNotExecutedIfStatement(MigrationType migrationType, Guid migrationId,
            string scriptChecksum,
            StatementList thenStatements, string migrationLogSchemaName, string migrationLogTableName)
        {
            var migrationNotExecutedIfStatement = new IfStatement();

            var migrationNotExecutedPredicate = new BooleanNotExpression();
            migrationNotExecutedIfStatement.Predicate = migrationNotExecutedPredicate;

            migrationNotExecutedPredicate.Expression = _createMigrationExistsPredicate(migrationType: migrationType, 
                migrationId: migrationId, 
                scriptChecksum: scriptChecksum,
                migrationLogSchemaName: migrationLogSchemaName,
                migrationLogTableName: migrationLogTableName,
                allowMigrationChanges: false);

            migrationNotExecutedIfStatement.ThenStatement = GetStatementBlockIfNeeded(thenStatements);
            return migrationNotExecutedIfStatement;
        }


        /// <summary>
        /// The non-negated counterpart: the body runs only when a matching log row exists.
        /// allowMigrationChanges adds the script_checksum comparison, so a row logged with a
        /// different checksum does not count.
        /// </summary>
        public static IfStatement CreateMigrationAlreadyExecutedIfStatement(MigrationType migrationType, Guid migrationId,
            string scriptChecksum,
            StatementList thenStatements, string migrationLogSchemaName, string migrationLogTableName, bool allowMigrationChanges = false)
        {

            var migrationExecutedIfStatement = new IfStatement
            {
                Predicate = _createMigrationExistsPredicate(
                    migrationType,
                    migrationId: migrationId, 
                    scriptChecksum: scriptChecksum, 
                    migrationLogSchemaName: migrationLogSchemaName,
                    migrationLogTableName: migrationLogTableName,
                    allowMigrationChanges: allowMigrationChanges),

                ThenStatement = GetStatementBlockIfNeeded(thenStatements)
            };

            return migrationExecutedIfStatement;
        }




        /// <summary>
        /// Yields CAST('xxxxxxxx-xxxx-...' AS UNIQUEIDENTIFIER). Guid.ToString() with no format
        /// gives the hyphenated 36-character form, which SQL Server accepts for this cast.
        /// </summary>
        public static PrimaryExpression CreateMigrationIdExpression(Guid migrationId)
        {
            var uniqueidentifierTypeReference = new SqlDataTypeReference
                {
                    SqlDataTypeOption = SqlDataTypeOption.UniqueIdentifier
                };

            return new CastCall
                {
                    DataType = uniqueidentifierTypeReference,
                    Parameter = TSqlStatementFactory.CreateStringLiteral(migrationId.ToString())
                };
        }

        /// <summary>
        /// Gives the three-part name [$(DatabaseName)].[schema].[table]. $(DatabaseName) is a
        /// SQLCMD scripting variable, so the generated script needs SQLCMD-style variable
        /// substitution before it can run.
        /// </summary>
        public static SchemaObjectName CreateCompletedBatchesSchemaObjectName(string migrationLogSchemaName, string migrationLogTableName)
        {
            var tableName = new SchemaObjectName();

            tableName.Identifiers.Add(TSqlStatementFactory.CreateIdentifier("$(DatabaseName)", QuoteType.SquareBracket));
            tableName.Identifiers.Add(TSqlStatementFactory.CreateIdentifier(migrationLogSchemaName, QuoteType.SquareBracket));
            tableName.Identifiers.Add(TSqlStatementFactory.CreateIdentifier(migrationLogTableName, QuoteType.SquareBracket));

            return tableName;
        }

        /// <summary>
        /// Takes the if statement built by CreateTranCountIfStmt and sets ROLLBACK TRANSACTION as
        /// its then branch, replacing whatever branch it had.
        /// </summary>
        public static IfStatement CreateTranRollbackIfStatement()
        {
            var ifStatement = TSqlStatementFactory.CreateTranCountIfStmt();
            ifStatement.ThenStatement = new RollbackTransactionStatement();

            return ifStatement;
        }

        public static IfStatement CreateBaselineRequiredIfStatement(StatementList thenStatements)
        {
            var baselineIfStatement = new IfStatement();

            var baselineRequiredPredicate = new BooleanComparisonExpression();
            baselineRequiredPredicate.ComparisonType = BooleanComparisonType.Equals;
            baselineRequiredPredicate.FirstExpression = TSqlStatementFactory.CreateVariableReference("@baselineRequired");
            baselineRequiredPredicate.SecondExpression = TSqlStatementFactory.CreateIntegerLiteral(1);
            baselineIfStatement.Predicate = baselineRequiredPredicate;

            baselineIfStatement.ThenStatement = GetStatementBlockIfNeeded(thenStatements);

            return baselineIfStatement;
        }

        #region Helper methods

        private static IfStatement _createConditionalIfMigrationNotExecutedStatement(MigrationType migrationType, Guid migrationId,
            string migrationPath, BooleanExpression migrationCondition, string migrationConditionSql,
            string scriptChecksum,
            StatementList thenStatements, string migrationLogSchemaName, string migrationLogTableName, bool firstBatch)
        {
            // This is the caller's own list, not a copy, so the print added below ends up in the
            // caller's StatementList too.
            var statementList = thenStatements;
            
            var conditionalIfStatement = new IfStatement();
            // The raw migration condition becomes the inner IF, so it is only evaluated once the
            // NOT EXISTS guard has passed.
            conditionalIfStatement.Predicate = migrationCondition;

            // The message is appended after the migration's statements, so on the first batch it
            // prints after they have run.
            if (firstBatch)
                statementList.Statements.Add(TSqlStatementFactory.CreatePrintStatement(string.Format(@"----- Continuing because ({0}) evaluated to TRUE -----", migrationConditionSql)));

            var migrationNotExecutedIfStatement = new IfStatement();
            var migrationNotExecutedPredicate = new BooleanNotExpression();
            migrationNotExecutedIfStatement.Predicate = migrationNotExecutedPredicate;
            migrationNotExecutedPredicate.Expression = _createMigrationExistsPredicate(
                                   migrationType: migrationType, 
                                   migrationId: migrationId, 
                                   scriptChecksum: scriptChecksum, 
                                   migrationLogSchemaName: migrationLogSchemaName, 
                                   migrationLogTableName: migrationLogTableName,
                                   allowMigrationChanges: false);

            // Assigned after the optional print is appended, so a single-statement body plus the
            // print is two statements and gets wrapped in BEGIN...END.
            conditionalIfStatement.ThenStatement = GetStatementBlockIfNeeded(statementList);

            // The skip message only goes on the first batch, so a migration split over several
            // batches reports once. The leading \r\n puts a blank line before it. Note that {1} is
            // the path and {0} the condition text.
            if (firstBatch)
                conditionalIfStatement.ElseStatement = TSqlStatementFactory.CreatePrintStatement(string.Format("\r\n----- Skipping '{1}' because ({0}) evaluated to FALSE -----",
                                                                                 migrationConditionSql,
                                                                                 migrationPath));

            // Nesting order gives IF NOT EXISTS(...) IF (condition) body ELSE print. The condition
            // is never evaluated for a migration already in the log.
            migrationNotExecutedIfStatement.ThenStatement = conditionalIfStatement;

            return migrationNotExecutedIfStatement;
        }

        /// <summary>
        /// The allowMigrationChanges argument can be overridden. For DeployChanges it is forced to
        /// true, so a changed script with a new checksum finds no matching row and the NOT EXISTS
        /// guard lets it run again.
        /// </summary>
        private static ExistsPredicate _createMigrationExistsPredicate(MigrationType migrationType, Guid migrationId, string scriptChecksum, string migrationLogSchemaName, string migrationLogTableName, bool allowMigrationChanges = false)
        {
            var migrationIdExistsPredicate = new ExistsPredicate();
            var subquery = new ScalarSubquery();

            migrationIdExistsPredicate.Subquery = subquery;

            // The helper attaches the SELECT 1 FROM log-table query to the subquery itself, so
            // only the WHERE clause is left to fill in here.
            var selectStatement = _createMigrationExistsSelect(subQuery: subquery, migrationLogSchemaName: migrationLogSchemaName, migrationLogTableName: migrationLogTableName);

            var whereClause = new WhereClause();
            selectStatement.WhereClause = whereClause;

            var migrationIdentifierExpression = new BooleanComparisonExpression();
            migrationIdentifierExpression.ComparisonType = BooleanComparisonType.Equals;
            migrationIdentifierExpression.FirstExpression = CreateColumnReferenceExpression(columnName: "migration_id");
            migrationIdentifierExpression.SecondExpression = CreateMigrationIdExpression(migrationId);

            if (migrationType == MigrationType.DeployChanges)
            {
                allowMigrationChanges = true;
            }

            // Without change tracking, only migration_id = CAST(...) is matched, so any logged row
            // for this id counts as executed regardless of the script's contents.
            if (!allowMigrationChanges)
            {
                whereClause.SearchCondition = migrationIdentifierExpression;
            }
            else
            {
                var checksumComparisonExpression = new BooleanComparisonExpression();
                checksumComparisonExpression.ComparisonType = BooleanComparisonType.Equals;
                checksumComparisonExpression.FirstExpression =
                    CreateColumnReferenceExpression(columnName: "script_checksum");
                checksumComparisonExpression.SecondExpression =
                    TSqlStatementFactory.CreateStringLiteral(scriptChecksum);

                // Both comparisons go into one binary expression, and its BinaryExpressionType is
                // left unset here.
                var combinationOfComparisonsExpression = new BooleanBinaryExpression();
                combinationOfComparisonsExpression.FirstExpression = migrationIdentifierExpression;
                combinationOfComparisonsExpression.SecondExpression = checksumComparisonExpression;

                whereClause.SearchCondition = combinationOfComparisonsExpression;
            }

            return migrationIdExistsPredicate;
        }

        /// <summary>
        /// Assigns the new query to subQuery.QueryExpression before returning it, so the caller and
        /// the subquery share the same QuerySpecification object.
        /// </summary>
        private static QuerySpecification _createMigrationExistsSelect(ScalarSubquery subQuery, string migrationLogSchemaName, string migrationLogTableName)
        {
            var selectStatement = new QuerySpecification();

            subQuery.QueryExpression = selectStatement;

            var selectExpression = new SelectScalarExpression();
            selectExpression.Expression = TSqlStatementFactory.CreateIntegerLiteral(1);
            selectStatement.SelectElements.Add(selectExpression);

            var dbNameFromClause = new FromClause();
            selectStatement.FromClause = dbNameFromClause;
            dbNameFromClause.TableReferences.Add(_getTableReference(CreateCompletedBatchesSchemaObjectName(migrationLogSchemaName, migrationLogTableName)));

            return selectStatement;
        }

        private static TableReference _getTableReference(SchemaObjectName schemaObject)
        {
            return new NamedTableReference{ SchemaObject = schemaObject};
        }

        /// <summary>
        /// A list with exactly one statement returns that statement unwrapped. Zero statements,
        /// several statements or a null list all produce a BEGIN...END block holding the list as
        /// given.
        /// </summary>
        private static TSqlStatement GetStatementBlockIfNeeded(StatementList statementList)
        {
            if (statementList != null && statementList.Statements.Count == 1)
                return statementList.Statements[0];

            return new BeginEndBlockStatement { StatementList = statementList };
        }




        #endregion
    }
}

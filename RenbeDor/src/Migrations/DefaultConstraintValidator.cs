/*
 * Scans a parsed T-SQL script for constraints declared without a name and reports each one as a
 * build error, because unnamed constraints get server-generated names that make database builds
 * nondeterministic. CREATE TABLE and ALTER TABLE ... ADD statements are gathered from every batch,
 * and both table-level constraints and column default constraints that lack an identifier go into
 * one list. Errors are logged only when a logger is supplied, but the list is returned either way
 * so callers can act on its count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;

namespace RenbeDor.Migrations
{
    public class DefaultConstraintValidator
    {
        public static IEnumerable<ConstraintProperties> ValidateDefaultConstraints(TSqlScript script, FileInfo migrationScript, TaskLoggingHelper logger)
        {
            // Only ALTER TABLE ... ADD statements that have a definition are kept, so later steps
            // can read Definition without null checks.
            var alterTableStatements = script.Batches
                .SelectMany(c => c.Statements, (c, y) => new {c, y})
                .Where(a => a.y is AlterTableAddTableElementStatement && ((AlterTableAddTableElementStatement) a.y).Definition != null)
                .Select(a => a.y as AlterTableAddTableElementStatement)
                .ToList();


            // Table-level constraints from ALTER statements; this list is later joined with the
            // ones from CREATE TABLE.
            List<TableProperties> tables = alterTableStatements
                .Where(t => t.Definition.TableConstraints.Count != 0)
                .Select(t => new TableProperties(t.Definition, t.SchemaObjectName)).ToList();

            var createTables = script.Batches
                .SelectMany(c => c.Statements, (c, y) => new {c, y})
                .Where(a => a.y is CreateTableStatement && ((CreateTableStatement) a.y).Definition != null)
                .Select(a => a.y as CreateTableStatement)
                .ToList();

            // A column default written without a preceding CONSTRAINT name has a null
            // ConstraintIdentifier: a int DEFAULT 0 yields one result with column name a, while a
            // int CONSTRAINT DF_a DEFAULT 0 yields none.
            var createTableBadConstraints = createTables
                .SelectMany(t => t.Definition.ColumnDefinitions, (t, d) => new { t, d })
                .Where(a => a.d.DefaultConstraint != null && a.d.DefaultConstraint.ConstraintIdentifier == null)
                .Select(a => new ConstraintProperties(a.d.DefaultConstraint, a.t.SchemaObjectName, a.d.ColumnIdentifier.Value))
                .ToList();

            var alterTableBadConstraints = alterTableStatements
                .SelectMany(y => y.Definition.ColumnDefinitions, (y, d) => new {y, d})
                .Where(a => a.d.DefaultConstraint != null && a.d.DefaultConstraint.ConstraintIdentifier == null)
                .Select(a => new ConstraintProperties(a.d.DefaultConstraint, a.y.SchemaObjectName, a.d.ColumnIdentifier.Value))
                .ToList();

            
            var tableProperties = createTables.Where(t => t.Definition.TableConstraints.Count != 0).Select(t => new TableProperties(t.Definition, t.SchemaObjectName));

            // Unnamed table-level constraints of any kind, not only defaults, are flagged and
            // carry a null column; the results are ordered as ALTER table constraints, CREATE
            // table constraints, CREATE column defaults, then ALTER column defaults.
            IEnumerable<ConstraintProperties> results = tables.Concat(tableProperties).SelectMany(d => d.Table.TableConstraints, (d, i) => new { d, i })
                .Where(a => a.i.ConstraintIdentifier == null)
                .Select(a =>new ConstraintProperties(a.i, a.d.SchemaObject, null)).ToList()
                .Concat(createTableBadConstraints).Concat(alterTableBadConstraints).ToList();

            if (results.Count() != 0 && logger != null)
            {
                var exception = new Exception("A constraint name must be specified (before the constraint definition eg. CONSTRAINT [MyConstraintName] DEFAULT (0)). This is needed in order to ensure that database builds are deterministic.");
                foreach (var constraintProperties in results)
                {
                    // Each error points at the migration script file and at the constraint's start
                    // line and column, so it appears at the right place in the build output.
                    logger.LogError("", "", "", migrationScript.FullName, constraintProperties.Constraint.StartLine,
                        constraintProperties.Constraint.StartColumn, 0, 0, exception.Message);
                }
            }

            return results;
        }
    }

}

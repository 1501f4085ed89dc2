using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace RenbeDor.Migrations
{
    /// <summary>
    /// A constraint found in a table definition, with the table and (for a column DEFAULT) the
    /// column it belongs to.
    /// </summary>
    public class ConstraintProperties
    {
        public ConstraintProperties(ConstraintDefinition constraint, SchemaObjectName table, string columnName)
        {
            Constraint = constraint;
            Table = table;
            ColumnName = columnName;
        }

        public ConstraintDefinition Constraint { get; }

        public SchemaObjectName Table { get; }

        public string ColumnName { get; }

        public bool IsDefaultConstraint => Constraint is DefaultConstraintDefinition;

        public bool IsPrimaryKey => (Constraint as UniqueConstraintDefinition)?.IsPrimaryKey == true;

        /// <summary>
        /// The table's own name, without schema or brackets.
        /// </summary>
        public string TableName => Table?.BaseIdentifier?.Value;
    }
}

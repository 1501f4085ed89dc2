using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace RenbeDor.Migrations
{
    /// <summary>
    /// A table definition with the name of the table it defines.
    /// </summary>
    public class TableProperties
    {
        public TableProperties(TableDefinition table, SchemaObjectName schemaObject)
        {
            Table = table;
            SchemaObject = schemaObject;
        }

        public TableDefinition Table { get; }

        public SchemaObjectName SchemaObject { get; }
    }
}

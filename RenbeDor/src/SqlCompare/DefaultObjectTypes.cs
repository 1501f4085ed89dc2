using RenbeDor.Comparison;

namespace RenbeDor.SqlCompare
{
    /// <summary>
    /// The object types used when the project setting that lists them is empty.
    /// </summary>
    public static class DefaultObjectTypes
    {
        /// <summary>
        /// The programmable objects, which are kept as re-runnable scripts.
        /// </summary>
        public static DatabaseObjectType[] DeployChanges =
        {
            DatabaseObjectType.StoredProcedure,
            DatabaseObjectType.View,
            DatabaseObjectType.Function,
            DatabaseObjectType.Trigger,
            DatabaseObjectType.DdlTrigger
        };

        /// <summary>
        /// Every type that the offline schema model writes to a folder of its own (see the
        /// ZalriLioWriteToFileOptions prefixes); the parts scripted with their table and the data
        /// are left out.
        /// </summary>
        public static DatabaseObjectType[] SchemaModel =
        {
            DatabaseObjectType.Table,
            DatabaseObjectType.StoredProcedure,
            DatabaseObjectType.View,
            DatabaseObjectType.Default,
            DatabaseObjectType.FullTextCatalog,
            DatabaseObjectType.Function,
            DatabaseObjectType.Role,
            DatabaseObjectType.Rule,
            DatabaseObjectType.User,
            DatabaseObjectType.UserDefinedType,
            DatabaseObjectType.DdlTrigger,
            DatabaseObjectType.Assembly,
            DatabaseObjectType.Synonym,
            DatabaseObjectType.XmlSchemaCollection,
            DatabaseObjectType.MessageType,
            DatabaseObjectType.Contract,
            DatabaseObjectType.Queue,
            DatabaseObjectType.Service,
            DatabaseObjectType.Route,
            DatabaseObjectType.EventNotification,
            DatabaseObjectType.PartitionScheme,
            DatabaseObjectType.PartitionFunction,
            DatabaseObjectType.Schema,
            DatabaseObjectType.ServiceBinding,
            DatabaseObjectType.Certificate,
            DatabaseObjectType.SymmetricKey,
            DatabaseObjectType.AsymmetricKey,
            DatabaseObjectType.FullTextStoplist,
            DatabaseObjectType.ExtendedProperty,
            DatabaseObjectType.Sequence,
            DatabaseObjectType.SearchPropertyList,
            DatabaseObjectType.SecurityPolicy
        };
    }
}

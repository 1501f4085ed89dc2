/*
 * Lists the kinds of database objects and settings that comparison code can label, from tables and
 * procedures to keys, queues, partitions, data and compression.
 */
namespace RenbeDor.Comparison
{
    /// <summary>
    /// Members take implicit values in declaration order, so inserting or reordering members
    /// changes the stored number of every later member.
    /// </summary>
    public enum DatabaseObjectType
    {
        /// <summary>
        /// None is zero, so it is the value that an unassigned field of this type holds.
        /// </summary>
        None,
        Table,
        StoredProcedure,
        View,
        Default,
        FullTextCatalog,
        Function,
        Role,
        Rule,
        User,
        UserDefinedType,
        Trigger,
        DdlTrigger,
        Assembly,
        Synonym,
        XmlSchemaCollection,
        MessageType,
        Contract,
        Queue,
        Service,
        Route,
        EventNotification,
        PartitionScheme,
        PartitionFunction,
        Field,
        Index,
        Schema,
        ServiceBinding,
        Certificate,
        SymmetricKey,
        AsymmetricKey,
        CheckConstraint,
        FullTextStoplist,
        ExtendedProperty,
        Data,
        Sequence,
        SearchPropertyList,
        SecurityPolicy,
        DataCompression,
        Identifier,
        AuditSpecification,
        SequenceObject,
    }
}

namespace RenbeDor.Comparison
{
    /// <summary>
    /// Provides a mapping of local objects to database objects.
    /// </summary>
    public interface ITableMapping
    {
        /// <summary>
        /// Whether the objects involved should be synchronized.
        /// </summary>
        bool Include { get; set; }

        /// <summary>
        /// The first object.
        /// </summary>
        IDatabaseObject Object1 { get; }

        /// <summary>
        /// The second object.
        /// </summary>
        IDatabaseObject Object2 { get; }

        /// <summary>
        /// Mappings for the fields contained in the objects.
        /// </summary>
        IFieldMappings FieldMappings { get; }
    }
}

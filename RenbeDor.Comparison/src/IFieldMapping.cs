namespace RenbeDor.Comparison
{
    /// <summary>
    /// Pairs an object of the first database with one of the second; Include decides whether it is
    /// synchronized.
    /// </summary>
    public interface IFieldMapping
    {
        /// <summary>
        /// Whether this field mapping should be synchronized.
        /// </summary>
        bool Include { get; set; }

        /// <summary>
        /// The first database object.
        /// </summary>
        IDatabaseObject Object1 { get; }

        /// <summary>
        /// The second database object.
        /// </summary>
        IDatabaseObject Object2 { get; }
    }
}

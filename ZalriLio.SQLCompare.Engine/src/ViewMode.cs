namespace ZalriLio.SQLCompare.Engine
{

    /// <summary>
    /// ViewMode
    /// </summary>
    public enum ViewMode : byte
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// TypeOfDifference
        /// </summary>
        TypeOfDifference,

        /// <summary>
        /// TypeOfObject
        /// </summary>
        TypeOfObject
    }
}

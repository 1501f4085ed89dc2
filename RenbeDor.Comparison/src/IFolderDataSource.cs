namespace RenbeDor.Comparison
{
    /// <summary>
    /// The folder data source provides information about a script folder.
    /// </summary>
    public interface IFolderDataSource
    {
        /// <summary>
        /// Database information about the folder.
        /// </summary>
        IScriptDatabaseInformation DatabaseInformation { get; }

        /// <summary>
        /// Refreshes the information from the folder path.
        /// </summary>
        void RefreshFromPath();
    }
}

namespace RenbeDor.Comparison
{
    /// <summary>
    /// Database information for a scripts folder, handed back to the engine unchanged.
    /// </summary>
    public interface IScriptDatabaseInformation
    {
    }
}

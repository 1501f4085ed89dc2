using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison
{
    /// <summary>
    /// One script file per action; FileName is settable, so the file on disk can be renamed.
    /// </summary>
    public interface IScriptSynchronizationAction
    {
        /// <summary>
        /// Script file name on disk.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Object type for this script.
        /// </summary>
        DatabaseObjectType ObjectType { get; }
    }
}

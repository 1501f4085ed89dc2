using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    /// <summary>
    /// Scripts to synchronize a database over a set of sql files.
    /// </summary>
    public interface IScriptSynchronizationActions
    {
        /// <summary>
        /// Actions keyed by string; each value carries its own FileName and object type.
        /// </summary>
        IDictionary<string, IScriptSynchronizationAction> SynchronizationActions { get; }

        void Check();

        /// <summary>
        /// Deploy the changes as defined.
        /// </summary>
        void Execute();
    }
}

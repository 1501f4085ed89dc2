/*
 * A database model is filled in one of several ways: from a saved file or a stream, from a script
 * folder via Register, or from a live connection for either schema or data comparison. Once
 * filled, it is compared with another database, or with an empty one, to yield
 * IDatabaseDifferences, and it can be saved back to disk. It must be disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison
{
    public interface IDatabase : IDisposable
    {
        void LoadFromDisk(string filename);
        void LoadFromStream(Stream stream);
        void SaveToDisk(string filename);

        void Register(string filename, IScriptDatabaseInformation info, IComparisonOptions options);
        void RegisterForSchemaComparison(ILiveConnectionInstructions liveConnectionInstructions, IComparisonOptions options);
        void RegisterForDataComparison(ILiveConnectionInstructions liveConnectionInstructions, IComparisonOptions options);

        /// <summary>
        /// Each pair joins two integer keys, the same key type that GetObjectMap uses for objects.
        /// </summary>
        IEnumerable<KeyValuePair<int, int>> GetDependsOnRelationships();

        IDatabaseDifferences CompareWith(IDatabase other, IComparisonOptions options, IComparisonFilterSettings comparisonFilterSettings);

        IDatabaseDifferences CompareWith(IDatabase other, IComparisonOptions options);

        IDatabaseDifferences CompareWithEmpty(IComparisonOptions options, IComparisonFilterSettings comparisonFilterSettings);

        IEnumerable<KeyValuePair<int, IDatabaseObject>> GetObjectMap();

        IEnumerable<IDatabaseObject> GetSchemaBoundObjects();

        string DatabaseName { get; }
        string ServerName { get; }
        ITables Tables { get; }
        IConnectionProperties ConnectionProperties { get; }

        /// <summary>
        /// Same StatusEventHandler delegate that IDataComparison uses to report progress.
        /// </summary>
        event StatusEventHandler Status;
    }
}

/*
 * Adapts an engine Database to IDatabase. Loading, saving, registration from scripts or live
 * connections, and schema comparison all delegate to the engine, with arguments and results
 * converted by SqlCompareConvert. A filtered comparison runs the engine comparison, hides
 * differences excluded by an optional filter file, then hides internal objects, and only then
 * wraps the result. The object map reads each schema object's non-public ID by reflection.
 */
using RenbeDor.Comparison;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model;
using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta;
using ZalriLio.SQLCompare.Engine.ReadFromFolder.Cache;
using ZalriLio.Versioning.Engine.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDatabase : IDatabase
    {
        public SqlCompareDatabase(ZalriLio.SQLCompare.Engine.Database database)
        {
            Database = database;
            Database.Status += (sender, e) => Status?.Invoke(this, new StatusEventArgs(e.Message, e.Percentage));
        }

        public event StatusEventHandler Status;

        internal ZalriLio.SQLCompare.Engine.Database Database { get; }

        /// <summary>
        /// Both names are looked up by metadata type in the engine's metadata on every access.
        /// </summary>
        public string DatabaseName => Database.Metadata.GetMetadata<DatabaseName>().Name;
        public string ServerName => Database.Metadata.GetMetadata<ServerName>().Name;

        public ITables Tables => SqlCompareConvert.FromTables(Database.Tables);

        public IConnectionProperties ConnectionProperties => new SqlCompareConnectionProperties(Database.ConnectionProperties);

        public void LoadFromDisk(string filename)
        {
            Database.LoadFromDisk(filename);
        }

        public void LoadFromStream(Stream stream)
        {
            Database.LoadFromStream(stream);
        }

        public void SaveToDisk(string filename)
        {
            Database.SaveToDisk(filename);
        }

        public void Register(string filename, IScriptDatabaseInformation info, IComparisonOptions options)
        {
            Database.Register(filename, SqlCompareConvert.ToScriptDatabaseInformation(info), SqlCompareConvert.ToOptions(options));
        }

        public void RegisterForSchemaComparison(ILiveConnectionInstructions liveConnectionInstructions, IComparisonOptions options)
        {
            Database.Register(SqlCompareConvert.ToLiveConnectionInstructions(liveConnectionInstructions), SqlCompareConvert.ToOptions(options));
        }

        /// <summary>
        /// Data comparison uses the engine's separate RegisterForDataCompare. Schema registration
        /// instead shares the Register method used for scripts.
        /// </summary>
        public void RegisterForDataComparison(ILiveConnectionInstructions liveConnectionInstructions, IComparisonOptions options)
        {
            Database.RegisterForDataCompare(SqlCompareConvert.ToLiveConnectionInstructions(liveConnectionInstructions), SqlCompareConvert.ToOptions(options));
        }

        public IEnumerable<KeyValuePair<int, int>> GetDependsOnRelationships()
        {
            return Database.DependenciesBuilder.AsEnumerable();
        }

        public IDatabaseDifferences CompareWith(IDatabase other, IComparisonOptions options, IComparisonFilterSettings comparisonFilterSettings)
        {
            // The interface is converted back to the engine type so that the private overload,
            // which applies filtering, is used.
            var otherDatabase = SqlCompareConvert.ToDatabase(other);
            return CompareWith(otherDatabase, options, comparisonFilterSettings);
        }

        /// <summary>
        /// Without filter settings no filter file is applied and no internal object is hidden.
        /// </summary>
        public IDatabaseDifferences CompareWith(IDatabase other, IComparisonOptions options)
        {
            return SqlCompareConvert.FromDifferences(Database.CompareWith(SqlCompareConvert.ToDatabase(other), SqlCompareConvert.ToOptions(options)));
        }

        public IDatabaseDifferences CompareWithEmpty(IComparisonOptions options, IComparisonFilterSettings comparisonFilterSettings)
        {
            // Creates a fresh engine database as an empty target with this database's case
            // sensitivity, so no object here has a counterpart on the other side.
            var empty = new ZalriLio.SQLCompare.Engine.Database()
                .CreateEmptyTarget(Database.CaseSensitive);
            // The empty target copies this database's server version info. The flag passed is
            // whether UseCompatibilityLevel is enabled in the converted options.
            empty.SetSqlServerVersionInfo(Database.SqlServerVersionInfo, SqlCompareConvert.ToOptions(options).AreAnyEnabled(Options.UseCompatibilityLevel));
            return CompareWith(empty, options, comparisonFilterSettings);
        }

        private IDatabaseDifferences CompareWith(ZalriLio.SQLCompare.Engine.Database other, IComparisonOptions options, IComparisonFilterSettings comparisonFilterSettings)
        {
            // comparisonFilterSettings must not be null, because FilterPath is read from it
            // directly. The filter file hides differences before internal objects are filtered.
            var differences = Database.CompareWith(other, SqlCompareConvert.ToOptions(options));
            ApplyFilterFileIfPossible(differences, comparisonFilterSettings.FilterPath);
            SqlCompareInternalObjectsFilter.FilterInternalObjects(differences, comparisonFilterSettings);
            return SqlCompareConvert.FromDifferences(differences);
        }

        public IEnumerable<KeyValuePair<int, IDatabaseObject>> GetObjectMap()
        {
            // Only SchemaObject instances are mapped, and pairs whose reflected ID is 0 are
            // dropped. The sequence is lazy and reads the engine again on each enumeration.
            return Database.GetAllObjects()
                .OfType<SchemaObject>()
                .Select(o => new KeyValuePair<int, IDatabaseObject>(GetSchemaObjectId(o), SqlCompareConvert.FromObject(o)))
                .Where(pair => pair.Key != 0);
        }

        /// <summary>
        /// Looked up once for the type, because ID is a non-public instance property. If no such
        /// property exists, GetProperty returns null and GetSchemaObjectId throws
        /// NullReferenceException.
        /// </summary>
        private static readonly PropertyInfo SchemaObjectIdProperty = 
            typeof(SchemaObject)
            .GetProperty("ID", BindingFlags.Instance | BindingFlags.NonPublic);

        private static int GetSchemaObjectId(SchemaObject @object) =>
            (int)SchemaObjectIdProperty.GetValue(@object);

        /// <summary>
        /// This iterator yields schema-bound views, then schema-bound functions, then natively
        /// compiled stored procedures, in that order, as the caller enumerates.
        /// </summary>
        public IEnumerable<IDatabaseObject> GetSchemaBoundObjects()
        {
            foreach (View view in Database.Views.Where(view => view.SchemaBound))
            {
                yield return SqlCompareConvert.FromObject(view);
            }

            foreach (Function function in Database.Functions.Where(function => function.SchemaBound))
            {
                yield return SqlCompareConvert.FromObject(function);
            }

            foreach (StoredProcedure storedProcedure in Database.StoredProcedures.Where(storedProcedure => storedProcedure.NativelyCompiled))
            {
                yield return SqlCompareConvert.FromObject(storedProcedure);
            }
        }

        public void Dispose()
        {
            Database.Dispose();
        }

        private static void ApplyFilterFileIfPossible(Differences differences, string filterFilePath)
        {
            // A null, empty or whitespace path means no filter and leaves the differences
            // untouched. A non-blank path that does not exist throws instead of being ignored.
            if (string.IsNullOrWhiteSpace(filterFilePath))
            {
                return;
            }

            if (!File.Exists(filterFilePath))
            {
                throw new System.IO.FileNotFoundException($"The specified filter file path does not exist: '{filterFilePath}'", filterFilePath);
            }

            var namedFilter = LoadFilterFile(filterFilePath);
            // Differences missing from the filter's output are the ones hidden. ToList collects
            // them before Hide is called, so the collection is not enumerated while it changes.
            var hiddenDifferences = differences
                .Except(namedFilter.Filter
                    .FilterDifferences(differences))
                .ToList();
            foreach (Difference difference in hiddenDifferences)
            {
                differences.Hide(difference);
            }
        }

        private static ZalriLio.SQLCompare.Engine.Filter.NamedFilter LoadFilterFile(string filterFilePath)
        {
            ZalriLio.SQLCompare.Engine.Filter.NamedFilter namedFilter = ZalriLio.SQLCompare.Engine.Filter.NamedFilter.LoadFromDisk(filterFilePath);
            namedFilter.FileName = null;
            return namedFilter;
        }
    }
}

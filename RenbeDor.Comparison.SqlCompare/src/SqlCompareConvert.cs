/*
 * Converts between the comparison engine's own types and the provider-neutral interfaces of the
 * shared comparison namespace. Each From method wraps an engine object in a SqlCompare adapter,
 * and each To method unwraps an interface back to the engine object that adapter holds, so a To
 * call only works on a value built by the matching From call. Enum values are translated by
 * searching three static lists of pairs with LINQ Single instead of casting their numbers. The
 * class keeps no other state, and its pair lists are set up once in static field initializers and
 * not changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Shared.ComparisonInterfaces;
using ZalriLio.Shared.ComparisonInterfaces.TSql;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;
using ZalriLio.SQLDataCompare.Engine;
using ZalriLio.SQLDataCompare.Engine.ResultsStore.Row;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison.SqlCompare {

    /// <summary>
    /// Static, so its extension methods such as FromObjectType, ToOptions and FromRegions can be
    /// called on the engine or interface value directly.
    /// </summary>
    internal static class SqlCompareConvert {

        /// <summary>
        /// Each pair links an engine difference type to the shared type of the same name. Pairing
        /// by name keeps the translation correct even if the two enums give those names different
        /// numeric values.
        /// </summary>
        private static readonly IEnumerable<Tuple<DifferenceType, DatabaseDifferenceType>> DifferenceTypePairs =
            new List<Tuple<DifferenceType, DatabaseDifferenceType>> {
                new Tuple<DifferenceType, DatabaseDifferenceType>(DifferenceType.Equal, DatabaseDifferenceType.Equal),
                new Tuple<DifferenceType, DatabaseDifferenceType>(DifferenceType.OnlyIn1, DatabaseDifferenceType.OnlyIn1),
                new Tuple<DifferenceType, DatabaseDifferenceType>(DifferenceType.OnlyIn2, DatabaseDifferenceType.OnlyIn2),
                new Tuple<DifferenceType, DatabaseDifferenceType>(DifferenceType.Different, DatabaseDifferenceType.Different),
                new Tuple<DifferenceType, DatabaseDifferenceType>(DifferenceType.DifferentObjectsWithSameIdentifier, DatabaseDifferenceType.DifferentObjectsWithSameIdentifier)
            };

        /// <summary>
        /// Object type pairs, read left to right by FromObjectType. An ObjectType missing from this
        /// list makes that lookup throw, so a new engine object type needs a pair here before it
        /// can be converted. Each lookup scans the list from the start, which is acceptable for its
        /// 38 entries.
        /// </summary>
        private static readonly IEnumerable<Tuple<ObjectType, DatabaseObjectType>> ObjectTypePairs =
            new List<Tuple<ObjectType, DatabaseObjectType>> {
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Table, DatabaseObjectType.Table),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.StoredProcedure, DatabaseObjectType.StoredProcedure),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.View, DatabaseObjectType.View),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Default, DatabaseObjectType.Default),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.FullTextCatalog, DatabaseObjectType.FullTextCatalog),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Function, DatabaseObjectType.Function),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Role, DatabaseObjectType.Role),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Rule, DatabaseObjectType.Rule),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.User, DatabaseObjectType.User),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.UserDefinedType, DatabaseObjectType.UserDefinedType),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Trigger, DatabaseObjectType.Trigger),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.DdlTrigger, DatabaseObjectType.DdlTrigger),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Index, DatabaseObjectType.Index),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Assembly, DatabaseObjectType.Assembly),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Synonym, DatabaseObjectType.Synonym),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.XmlSchemaCollection, DatabaseObjectType.XmlSchemaCollection),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.MessageType, DatabaseObjectType.MessageType),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Contract, DatabaseObjectType.Contract),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Queue, DatabaseObjectType.Queue),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Service, DatabaseObjectType.Service),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Route, DatabaseObjectType.Route),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.EventNotification, DatabaseObjectType.EventNotification),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.PartitionScheme, DatabaseObjectType.PartitionScheme),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.PartitionFunction, DatabaseObjectType.PartitionFunction),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Field, DatabaseObjectType.Field),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Schema, DatabaseObjectType.Schema),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.ServiceBinding, DatabaseObjectType.ServiceBinding),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Certificate, DatabaseObjectType.Certificate),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.SymmetricKey, DatabaseObjectType.SymmetricKey),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.AsymmetricKey, DatabaseObjectType.AsymmetricKey),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.CheckConstraint, DatabaseObjectType.CheckConstraint),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.FullTextStoplist, DatabaseObjectType.FullTextStoplist),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.ExtendedProperty, DatabaseObjectType.ExtendedProperty),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.DataCompression, DatabaseObjectType.DataCompression),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.Identifier, DatabaseObjectType.Identifier),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.AuditSpecification, DatabaseObjectType.AuditSpecification),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.SequenceObject, DatabaseObjectType.SequenceObject),
                new Tuple<ObjectType, DatabaseObjectType>(ObjectType.SearchPropertyList, DatabaseObjectType.SearchPropertyList)
            };

        /// <summary>
        /// Row type pairs, searched by their second item only. ToDataDifferenceType therefore
        /// converts from the shared type to the engine's RowType, the opposite direction to the
        /// other two lists.
        /// </summary>
        private static readonly IEnumerable<Tuple<RowType, DatabaseDataDifferenceType>> DataDifferenceTypePairs =
            new List<Tuple<RowType, DatabaseDataDifferenceType>> {
                new Tuple<RowType, DatabaseDataDifferenceType>(RowType.Same, DatabaseDataDifferenceType.Same),
                new Tuple<RowType, DatabaseDataDifferenceType>(RowType.In1, DatabaseDataDifferenceType.In1),
                new Tuple<RowType, DatabaseDataDifferenceType>(RowType.Different, DatabaseDataDifferenceType.Different),
                new Tuple<RowType, DatabaseDataDifferenceType>(RowType.In2, DatabaseDataDifferenceType.In2),
                new Tuple<RowType, DatabaseDataDifferenceType>(RowType.TotalDifferent, DatabaseDataDifferenceType.TotalDifferent),
                new Tuple<RowType, DatabaseDataDifferenceType>(RowType.All, DatabaseDataDifferenceType.All)
            };

        public static IDatabase FromDatabase(Database database) {
            return new SqlCompareDatabase(database);
        }

        /// <summary>
        /// The as cast yields null when the argument is null or is another IDatabase
        /// implementation, so reading Database then throws NullReferenceException. Only values made
        /// by FromDatabase can be unwrapped. The other To methods that use as behave the same way.
        /// </summary>
        public static Database ToDatabase(IDatabase database) {
            return (database as SqlCompareDatabase).Database;
        }

        public static IDatabaseDifferences FromDifferences(Differences differences) {
            return new SqlCompareDifferences(differences);
        }

        public static Differences ToDifferences(IDatabaseDifferences differences) {
            return (differences as SqlCompareDifferences).Differences;
        }

        /// <summary>
        /// Unlike FromDifferences, there is no matching To method, so a single wrapped difference
        /// cannot be turned back into the engine Difference through this class.
        /// </summary>
        public static IDatabaseDifference FromDifference(Difference difference) {
            return new SqlCompareDifference(difference);
        }

        public static IDatabaseDataDifferences FromDataDifferences(TableDifferences differences) {
            return new SqlCompareDataDifferences(differences);
        }

        public static IDatabaseDataDifference FromDataDifference(TableDifference difference) {
            return new SqlCompareDataDifference(difference);
        }

        public static DatabaseDifferenceType FromDifferenceType(DifferenceType differenceType) {
            // Single throws InvalidOperationException when the value has no pair in
            // DifferenceTypePairs, or more than one. Only Equal, OnlyIn1, OnlyIn2, Different
            // and DifferentObjectsWithSameIdentifier are accepted, each keeping its name.
            return DifferenceTypePairs.Single(pair => pair.Item1 == differenceType).Item2;
        }

        /// <summary>
        /// Returns null for a null engine object, where FromObject would always construct a
        /// wrapper. Callers that may pass an absent object, such as one side of an OnlyIn1 or
        /// OnlyIn2 difference, need this variant.
        /// </summary>
        public static IDatabaseObject FromOptionalObject(ZalriLio.SQLCompare.Engine.IDatabaseObject @object) {
            return @object != null ? FromObject(@object) : null;
        }

        public static IDatabaseObject FromObject(ZalriLio.SQLCompare.Engine.IDatabaseObject @object) {
            return new SqlCompareObject(@object);
        }

        /// <summary>
        /// Takes the shared ITSqlObject and returns the local ITSqlObject type of the same simple
        /// name. It wraps directly with no non-optional helper, and null stays null.
        /// </summary>
        public static ITSqlObject FromOptionalTSqlObject(ZalriLio.Shared.ComparisonInterfaces.TSql.ITSqlObject @object) {
            return @object != null ? new SqlCompareTSqlObject(@object) : null;
        }

        /// <summary>
        /// Same rule as FromDifferenceType. An ObjectType with no pair in ObjectTypePairs throws
        /// InvalidOperationException. For example, ObjectType.View matches exactly one pair, and
        /// DatabaseObjectType.View is returned.
        /// </summary>
        public static DatabaseObjectType FromObjectType(this ObjectType objectType) {
            return ObjectTypePairs.Single(pair => pair.Item1 == objectType).Item2;
        }

        public static IComparison FromComparison(Work work) {
            return new SqlCompareComparison(work);
        }

        /// <summary>
        /// Unwraps to the engine ComparisonSession held by the adapter. A null argument, or one not
        /// created by FromDataComparison, ends in NullReferenceException.
        /// </summary>
        public static ComparisonSession ToDataComparison(IDataComparison comparison) {
            return (comparison as SqlCompareDataComparison).Comparison;
        }

        public static IDataComparison FromDataComparison(ComparisonSession comparison) {
            return new SqlCompareDataComparison(comparison);
        }

        /// <summary>
        /// Extension on the shared options interface. It returns the engine Options held by the
        /// SqlCompareOptions adapter, and FromOptions below wraps them again.
        /// </summary>
        public static Options ToOptions(this IComparisonOptions options) {
            return (options as SqlCompareOptions).Options;
        }

        public static IComparisonOptions FromOptions(this Options options) {
            return new SqlCompareOptions(options);
        }

        /// <summary>
        /// Gives back the EngineDataCompareOptions stored by FromDataOptions. Any other
        /// IDataComparisonSuboptions or IDataComparisonOptions implementation fails at the member
        /// access.
        /// </summary>
        public static EngineDataCompareOptions ToDataOptions(this IDataComparisonOptions dataOptions) {
            return (dataOptions as SqlCompareDataOptions).DataOptions;
        }

        public static IDataComparisonOptions FromDataOptions(EngineDataCompareOptions dataOptions) {
            return new SqlCompareDataOptions(dataOptions);
        }

        /// <summary>
        /// Uses a direct cast rather than as. A wrapper made with a different TEnum throws
        /// InvalidCastException, for example one built by FromDataSuboptions with another enum
        /// type. A null argument passes the cast and then throws NullReferenceException on Options.
        /// </summary>
        public static TEnum ToDataSuboptions<TEnum>(IDataComparisonSuboptions options) where TEnum : struct, IConvertible {
            return ((SqlCompareDataSuboptions<TEnum>)options).Options;
        }

        /// <summary>
        /// The struct and IConvertible constraints limit TEnum to value types such as enums.
        /// ToDataSuboptions must later be called with the same TEnum to read the value back.
        /// </summary>
        public static IDataComparisonSuboptions FromDataSuboptions<TEnum>(TEnum options) where TEnum : struct, IConvertible {
            return new SqlCompareDataSuboptions<TEnum>(options);
        }

        public static LiveConnectionInstructions ToLiveConnectionInstructions(ILiveConnectionInstructions liveConnectionInstructions) {
            return (liveConnectionInstructions as SqlCompareLiveConnectionInstructions).LiveConnectionInstructions;
        }

        public static ILiveConnectionInstructions FromLiveConnectionInstructions(LiveConnectionInstructions liveConnectionInstructions) {
            return new SqlCompareLiveConnectionInstructions(liveConnectionInstructions);
        }

        /// <summary>
        /// Extension method, so engine Regions can be converted with regions.FromRegions(). Single
        /// regions are wrapped by FromRegion.
        /// </summary>
        public static IRegions FromRegions(this Regions regions) {
            return new SqlCompareRegions(regions);
        }

        public static IRegion FromRegion(Region region) {
            return new SqlCompareRegion(region);
        }

        /// <summary>
        /// Returns the engine Tables held by a SqlCompareTables. Only values created by FromTables
        /// unwrap correctly.
        /// </summary>
        public static Tables ToTables(ITables tables) {
            return (tables as SqlCompareTables).Tables;
        }

        public static ITables FromTables(Tables tables) {
            return new SqlCompareTables(tables);
        }

        public static ITable FromTable(Table table) {
            return new SqlCompareTable(table);
        }

        public static IField FromField(ZalriLio.SQLCompare.Engine.IField field) {
            return new SqlCompareField(field);
        }

        /// <summary>
        /// Mappings follow the same round trip as tables: FromMappings wraps, and this unwraps. The
        /// single-mapping and field-mapping converters below only wrap.
        /// </summary>
        public static TableMappings ToMappings(ITableMappings mappings) {
            return (mappings as SqlCompareMappings).Mappings;
        }

        public static ITableMappings FromMappings(TableMappings mappings) {
            return new SqlCompareMappings(mappings);
        }

        public static ITableMapping FromMapping(TableMapping mapping) {
            return new SqlCompareMapping(mapping);
        }

        public static IFieldMappings FromFieldMappings(FieldMappings fieldMappings) {
            return new SqlCompareFieldMappings(fieldMappings);
        }

        public static IFieldMapping FromFieldMapping(FieldMapping fieldMapping) {
            return new SqlCompareFieldMapping(fieldMapping);
        }

        /// <summary>
        /// Needed when script database information that was passed out through the interface must
        /// go back into engine calls. It fails on any implementation other than
        /// SqlCompareScriptDatabaseInformation.
        /// </summary>
        public static ScriptDatabaseInformation ToScriptDatabaseInformation(IScriptDatabaseInformation info) {
            return (info as SqlCompareScriptDatabaseInformation).Info;
        }

        public static IScriptDatabaseInformation FromScriptDatabaseInformation(ScriptDatabaseInformation info) {
            return new SqlCompareScriptDatabaseInformation(info);
        }

        /// <summary>
        /// Wraps the engine's DifferencesSummary. The adapter class name uses Difference in the
        /// singular, unlike the method name.
        /// </summary>
        public static IDatabaseDataDifferencesSummary FromDataDifferencesSummary(DifferencesSummary summary) {
            return new SqlCompareDataDifferenceSummary(summary);
        }

        /// <summary>
        /// Looks up by the shared value (Item2) and returns the engine RowType (Item1). For
        /// example, DatabaseDataDifferenceType.In2 yields RowType.In2. A value outside the six
        /// pairs throws InvalidOperationException from Single.
        /// </summary>
        public static RowType ToDataDifferenceType(DatabaseDataDifferenceType type) {
            return DataDifferenceTypePairs.Single(pair => pair.Item2 == type).Item1;
        }

        public static IExecutionBlock FromExecutionBlock(ZalriLio.SQLCompare.Engine.IExecutionBlock block) {
            return new SqlCompareExecutionBlock(block);
        }

        public static IScriptSynchronizationActions FromScriptSynchronizationActions(ScriptSynchronizationActions actions) {
            return new SqlCompareScriptSynchronizationActions(actions);
        }

        /// <summary>
        /// Extension method on the engine action. There is no To counterpart, so converted actions
        /// cannot be unwrapped through this class.
        /// </summary>
        public static IScriptSynchronizationAction FromScriptSynchronizationAction(this ScriptSynchronizationAction action) {
            return new SqlCompareScriptSynchronizationAction(action);
        }

        public static ISqlProvider FromSqlProvider(SqlProvider provider) {
            return new SqlCompareSqlProvider(provider);
        }

        /// <summary>
        /// Wraps a folder data source from the engine's ReadFromFolder namespace. Like every From
        /// method here apart from the two optional ones, it does not check for null.
        /// </summary>
        public static IFolderDataSource FromFolderDataSource(FolderDataSource dataSource) {
            return new SqlCompareFolderDataSource(dataSource);
        }
    }
}

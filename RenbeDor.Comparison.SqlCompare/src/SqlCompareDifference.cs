/*
 * Wraps one engine schema difference. Selection passes straight through, and the difference type,
 * object type and both compared objects are converted on access. PermitsTransaction returns false
 * for full-text catalogs and stoplists. It also returns false for tables that are
 * memory-optimized, and for functions or stored procedures that are natively compiled, on either
 * side. The per-type checks are internal virtual and can be overridden.
 */
using RenbeDor.Comparison;
using ZalriLio.Shared.ComparisonInterfaces;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model;
using ZalriLio.Versioning.Engine.Api;
using System;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDifference : IDatabaseDifference
    {
        public SqlCompareDifference(IDatabaseObjectDifference<ZalriLio.SQLCompare.Engine.IDatabaseObject> difference)
        {
            Difference = difference;
        }

        internal IDatabaseObjectDifference<ZalriLio.SQLCompare.Engine.IDatabaseObject> Difference { get; }

        public string Name => Difference.Name;
        public bool Selected
        {
            get => Difference.Selected;
            set => Difference.Selected = value;
        }

        public DatabaseDifferenceType Type => SqlCompareConvert.FromDifferenceType(Difference.Type);
        public DatabaseObjectType ObjectType => SqlCompareConvert.FromObjectType(Difference.DatabaseObjectType);

        public IDatabaseObject ObjectIn1 => SqlCompareConvert.FromOptionalObject(Difference.ObjectIn1);
        public IDatabaseObject ObjectIn2 => SqlCompareConvert.FromOptionalObject(Difference.ObjectIn2);

        public bool PermitsTransaction()
        {
            // Example: a Function difference whose ObjectIn2 is natively compiled returns false
            // even when ObjectIn1 is not. Any object type not listed here returns true.
            switch (ObjectType)
            {
                case DatabaseObjectType.FullTextCatalog:
                case DatabaseObjectType.FullTextStoplist:
                    return false;

                case DatabaseObjectType.Table:
                    return !IsMemoryOptimizedTable();

                case DatabaseObjectType.Function:
                    return !IsNativelyCompiledFunction();

                case DatabaseObjectType.StoredProcedure:
                    return !IsNativelyCompiledStoredProcedure();

                default:
                    return true;
            }
        }

        internal bool IsObjectInDifference(DatabaseObjectType supportedObjectType, Func<ZalriLio.SQLCompare.Engine.IDatabaseObject, bool> isObjectPredicate)
        {
            // A type mismatch returns false before the predicate runs, so its cast is attempted
            // only for the matching object type.
            if (ObjectType != supportedObjectType)
            {
                return false;
            }
            // The null checks use the converted wrappers, but the predicate receives the raw
            // engine objects. A null side is skipped, and a match on either side is enough.
            return ObjectIn1 != null && isObjectPredicate.Invoke(Difference.ObjectIn1)
                   || ObjectIn2 != null && isObjectPredicate.Invoke(Difference.ObjectIn2);
        }

        internal virtual bool IsMemoryOptimizedTable(ZalriLio.SQLCompare.Engine.IDatabaseObject databaseObject)
        {
            return ((Table)databaseObject).IsMemoryOptimized;
        }

        internal virtual bool IsNativelyCompiledFunction(ZalriLio.SQLCompare.Engine.IDatabaseObject databaseObject)
        {
            return ((Function) databaseObject).NativelyCompiled;
        }

        internal virtual bool IsNativelyCompiledStoredProcedure(ZalriLio.SQLCompare.Engine.IDatabaseObject databaseObject)
        {
            return ((StoredProcedure) databaseObject).NativelyCompiled;
        }

        private bool IsMemoryOptimizedTable()
        {
            return IsObjectInDifference(DatabaseObjectType.Table, IsMemoryOptimizedTable);
        }

        private bool IsNativelyCompiledFunction()
        {
            return IsObjectInDifference(DatabaseObjectType.Function, IsNativelyCompiledFunction);
        }

        private bool IsNativelyCompiledStoredProcedure()
        {
            return IsObjectInDifference(DatabaseObjectType.StoredProcedure, IsNativelyCompiledStoredProcedure);
        }
    }
}

/*
 * Wraps an engine field mapping, passing its Include flag straight through and converting the
 * object on each side.
 */
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareFieldMapping : IFieldMapping
    {
        public SqlCompareFieldMapping(FieldMapping fieldMapping)
        {
            FieldMapping = fieldMapping;
        }

        private FieldMapping FieldMapping { get; }
        public bool Include
        {
            get => FieldMapping.Include;
            set => FieldMapping.Include = value;
        }

        /// <summary>
        /// Both sides go through FromOptionalObject, as the compared objects of a schema difference
        /// do.
        /// </summary>
        public IDatabaseObject Object1 => SqlCompareConvert.FromOptionalObject(FieldMapping.Obj1);
        public IDatabaseObject Object2 => SqlCompareConvert.FromOptionalObject(FieldMapping.Obj2);
    }
}

/*
 * Exposes an engine field's DRIDefaultID as DriDefaultId, read from the wrapped field on each
 * access.
 */
using ZalriLio.SQLCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareField : IField
    {
        public SqlCompareField(ZalriLio.SQLCompare.Engine.IField field)
        {
            Field = field;
        }

        private ZalriLio.SQLCompare.Engine.IField Field { get; }

        public int DriDefaultId => Field.DRIDefaultID;
    }
}

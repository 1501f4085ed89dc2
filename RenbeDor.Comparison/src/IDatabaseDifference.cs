/*
 * One schema object difference: its kind, object type, the object from each database, and a
 * settable selection flag.
 */
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison
{
    public interface IDatabaseDifference
    {
        string Name { get; }
        bool Selected { get; set; }
        DatabaseDifferenceType Type { get; }

        DatabaseObjectType ObjectType { get; }

        IDatabaseObject ObjectIn1 { get; }
        IDatabaseObject ObjectIn2 { get; }

        bool PermitsTransaction();
    }
}

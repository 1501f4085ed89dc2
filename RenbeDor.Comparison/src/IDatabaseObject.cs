/*
 * A T-SQL object from a compared database that can report whether it has an owner.
 */
namespace RenbeDor.Comparison
{
    public interface IDatabaseObject : ITSqlObject
    {
        bool HasOwner();
    }
}

/*
 * A column of a table, exposing only DriDefaultId as an integer.
 */
namespace RenbeDor.Comparison
{
    public interface IField
    {
        int DriDefaultId { get; }
    }
}

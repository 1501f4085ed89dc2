/*
 * Supplies the hosting component's name used to tag usage sessions and crash reports.
 */
namespace RenbeDor.Analytics
{
    public interface IComponentIdentifier
    {
        string Identifier { get; }
    }
}

/*
 * Possible baseline sources, with None and Unknown kept as separate values.
 */
namespace RenbeDor.Entities
{
    public enum BaselineSource
    {
        None,
        Tip,
        LastDeployed,
        Pending,
        Unknown
    }
}

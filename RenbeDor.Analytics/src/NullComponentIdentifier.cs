/*
 * Fallback identifier that reports "<Unknown>" when no other component identifier was registered
 * first.
 */
namespace RenbeDor.Analytics
{
    public class NullComponentIdentifier : IComponentIdentifier
    {
        public string Identifier => "<Unknown>";
    }
}

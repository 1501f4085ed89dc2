/*
 * Visual Studio product identifiers. It holds only the Enterprise product id string.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix
{
    internal static class VisualStudioConstants
    {
        internal static class ProductIds
        {
            public const string Enterprise = "Microsoft.VisualStudio.Product.Enterprise";
        }
    }
}

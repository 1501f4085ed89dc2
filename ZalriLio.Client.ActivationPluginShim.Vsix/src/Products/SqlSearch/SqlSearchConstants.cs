/*
 * The product id and the free edition name for SqlSearch, visible across the assembly.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlSearch
{
    internal static class SqlSearchConstants
    {
        internal const int ZalrilioProductId = 45;
        internal const string FreeEditionName = "free";
    }
}

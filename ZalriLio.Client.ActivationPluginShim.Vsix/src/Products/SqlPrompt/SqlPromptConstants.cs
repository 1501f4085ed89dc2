/*
 * The numeric product id, the edition names and the trial-advertising feature name for SqlPrompt.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlPrompt
{
    internal static class SqlPromptConstants
    {
        public const int ZalrilioProductId = 13;

        public const string CoreEditionName = "core";
        public const string FreeEditionName = "free";
        
        public const string AdvertiseTrialFeatureName = "AdvertiseSqlPromptTrial";
    }
}

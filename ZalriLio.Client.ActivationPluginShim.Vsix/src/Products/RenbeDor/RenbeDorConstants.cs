/*
 * Names for the RenbeDor product: its numeric product id, its edition names and its feature names.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.RenbeDor
{
    internal static class RenbeDorConstants
    {
        public const int ZalrilioProductId = 56;

        public const string CoreEditionName = "core";
        public const string FreeEditionName = "free";
        /// <summary>
        /// The pro edition's name is "standard", not "pro".
        /// </summary>
        public const string ProEditionName = "standard";

        public const string RosettesFeatureName = "ShowRenbeDorProRosettes";
        public const string AdvertiseTrialFeatureName = "AdvertiseRenbeDorTrial";
    }
}

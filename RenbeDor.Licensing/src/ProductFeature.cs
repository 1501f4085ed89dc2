namespace RenbeDor.Licensing
{
    static class ProductFeature
    {
        internal const string AdvertiseRenbeDorTrial = "AdvertiseRenbeDorTrial";
        internal const string AdvertiseZalrilioClient = "AdvertiseZalrilioClient";
        /// <summary>
        /// The Pro edition is recognised by the feature name "standard".
        /// </summary>
        internal const string ProEdition = "standard";
        internal const string LoginRequired = "LoginRequired";
    }
}

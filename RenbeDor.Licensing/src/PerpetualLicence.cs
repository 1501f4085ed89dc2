namespace RenbeDor.Licensing
{
    /// <summary>
    /// Features are looked up by name, using the strings in ProductFeature.
    /// </summary>
    public abstract class PerpetualLicence
    {
        public abstract bool IsActivated { get; }
        public abstract bool HasFeature(string featureName);
        public abstract string SerialNumber { get; }
    }
}

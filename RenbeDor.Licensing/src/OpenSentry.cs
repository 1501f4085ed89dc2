namespace RenbeDor.Licensing
{
    /// <summary>
    /// Grants everything and advertises nothing.
    /// </summary>
    public class OpenSentry : ISentry
    {
        Changeable<bool> ISentry.ShouldShowRosettes
        {
            // Each read returns a new instance, so handlers attached to it never fire.
            get { return new Changeable<bool>(false); }
        }

        public bool GrantsAccess()
        {
            return true;
        }

        public bool CanUseProFeatures()
        {
            return true;
        }

        public bool CanAdvertiseTrial()
        {
            return false;
        }
    }
}

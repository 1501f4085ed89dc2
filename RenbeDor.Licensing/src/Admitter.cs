using System;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Combines sentry, licensor and grace period into the prompts the extension shows: switch to
    /// Pro, trial expired, install a client, log in.
    /// </summary>
    public class Admitter : IAdmitter
    {
        private readonly ISentry _sentry;
        private readonly ILicensor _licensor;
        private readonly IGracePeriod _gracePeriod;

        /// <summary>
        /// Only licensor is checked for null because the constructor subscribes to its event
        /// straight away.
        /// </summary>
        public Admitter(ISentry sentry, ILicensor licensor, IGracePeriod gracePeriod)
        {
            if (licensor == null)
            {
                throw new ArgumentNullException("licensor");
            }

            _sentry = sentry;
            _licensor = licensor;
            _gracePeriod = gracePeriod;

            // The subscription lives as long as the licensor; nothing here removes it.
            _licensor.LicenceChanged += LicenceChanged;
        }

        public bool SwitchToProNeeded()
        {
            // Only Community and Professional 2017+ are asked to switch; Enterprise and older
            // editions always get false.
            return VisualStudio.IsCommunityOrProfessional2017OrLater && (IsRgcInstallRequired() || _sentry.CanAdvertiseTrial());
        }

        public bool TrialExpired()
        {
            // Expired means no access and no trial left to advertise; either one alone is not
            // enough.
            return !_sentry.GrantsAccess() && !_sentry.CanAdvertiseTrial();
        }

        public bool IsRgcInstallRequired()
        {
            return _licensor.IssueLicence().HasFeature(ProductFeature.AdvertiseZalrilioClient);
        }

        public bool IsLoginRequired()
        {
            // Login is only demanded once the grace period has run out.
            return _gracePeriod.IsOver && !IsLoggedIn();
        }

        public bool IsLoggedIn()
        {
            // The licence carries a LoginRequired feature until the user logs in, so its absence
            // counts as logged in.
            return !_licensor.IssueLicence().HasFeature(ProductFeature.LoginRequired);
        }

        /// <summary>
        /// A successful login ends the grace period, so it is not shown again.
        /// </summary>
        private void LicenceChanged(object sender, EventArgs eventArgs)
        {
            if (IsLoggedIn())
            {
                _gracePeriod.End();
            }
        }
    }
}

using System;
using RenbeDor.Analytics;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Decides access and Pro features from the trial, the licence, the analytics session and the
    /// grace period.
    /// </summary>
    public class LicensingSentry : ISentry
    {
        private readonly Trial _trial;
        private readonly ILicensor _licensor;
        private readonly IAnalyticsUsageSession _usageSession;
        private readonly IGracePeriod _gracePeriod;

        public LicensingSentry(Trial trial, ILicensor licensor, IAnalyticsUsageSession usageSession, IGracePeriod gracePeriod)
        {
            if (trial == null)
            {
                throw new ArgumentNullException("trial");
            }

            if (licensor == null)
            {
                throw new ArgumentNullException("licensor");
            }

            _trial = trial;
            _licensor = licensor;
            _usageSession = usageSession;
            _gracePeriod = gracePeriod;

            // The initial state is computed before any licence event arrives, then recomputed on
            // every LicenceChanged.
            ShouldShowRosettes = new Changeable<bool>(ShowRosettes);

            _licensor.LicenceChanged += (_, __) => ShouldShowRosettes.Value = ShowRosettes;
        }

        public Changeable<bool> ShouldShowRosettes { get; }

        private bool ShowRosettes
        {
            // Rosettes show only on Enterprise 2017+, and only while Pro features are unavailable
            // or a trial is running.
            get { return VisualStudio.IsEnterprise2017OrLater && (!CanUseProFeatures() || _trial.InProgress); }
        }

        public bool GrantsAccess()
        {
            // A null IsPurEnabled also denies access, because only an exact true passes.
            if (_usageSession.IsPurEnabled != true)
                return false;

            // Access is open during the grace period; after it, a running trial or an activated
            // licence is needed.
            return !_gracePeriod.IsOver || IsLicensed();
        }

        private bool IsLicensed()
        {
            return _trial.InProgress || _licensor.IssueLicence().IsActivated;
        }

        public bool CanUseProFeatures()
        {
            // A running trial unlocks Pro features regardless of the licence.
            return _trial.InProgress || IsProEdition();
        }

        private bool IsProEdition()
        {
            return _licensor.IssueLicence().HasFeature(ProductFeature.ProEdition);
        }

        public bool CanAdvertiseTrial()
        {
            return _licensor.IssueLicence().HasFeature(ProductFeature.AdvertiseRenbeDorTrial);
        }
    }
}

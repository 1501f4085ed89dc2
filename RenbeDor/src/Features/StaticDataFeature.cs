/*
 * Treats the project as using static data whenever a non-blank string is stored under one settings
 * key, and turns that use off by removing the key.
 */
using RenbeDor.Licensing;
using RenbeDor.Settings;
using System.Collections.Generic;

namespace RenbeDor.Features
{
    public class StaticDataFeature : IProFeature
    {
        private const string StaticDataName = "IncludeObjectsInDataSync";
        private readonly IProjectSettingsStorage _storage;
        private readonly ISentry _sentry;
        public StaticDataFeature(IProjectSettingsStorage storage, ISentry sentry)
        {
            _storage = storage;
            _sentry = sentry;
        }
        public string Name
        {
            get { return FeatureUpsellMessages.StaticDataUpsell; }
        }

        public Changeable<bool> ShouldShowRosette
        {
            get { return _sentry.ShouldShowRosettes; }
        }

        public bool IsEnabled
        {
            get 
            {
                // A null, empty or whitespace-only value all count as disabled, so only real
                // content under the key enables the feature.
                return !string.IsNullOrWhiteSpace(_storage.GetString(StaticDataName));
            }
        }

        public void Disable()
        {
            // Disable deletes the stored value outright instead of writing a blank string in its
            // place.
            _storage.Remove(StaticDataName);
        }
    }
}

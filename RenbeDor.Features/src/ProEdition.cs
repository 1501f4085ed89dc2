/*
 * Combines the injected pro features into one edition. The edition counts as enabled while any
 * feature is enabled, advertises the names of the enabled features, and disables all features on
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenbeDor.Features
{
    public class ProEdition : IProEdition
    {
        private readonly IEnumerable<IProFeature> _features;

        public ProEdition(IEnumerable<IProFeature> features)
        {
            _features = features;
        }

        public bool IsEnabled => EnabledFeatures.Any();

        /// <summary>
        /// Case-insensitive: enabled "Sync" and "sync" give only "Sync", the first one seen, and
        /// ToList fixes the result.
        /// </summary>
        public IEnumerable<string> GetFeatureNamesToAdvertisePro() =>
            EnabledFeatures.Select(feature => feature.Name)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

        public void DisableAllFeatures()
        {
            foreach (var feature in _features)
            {
                feature.Disable();
            }
        }

        /// <summary>
        /// Filters again on every access, so it reflects features disabled later.
        /// </summary>
        private IEnumerable<IProFeature> EnabledFeatures => _features.Where(feature => feature.IsEnabled);
    }
}

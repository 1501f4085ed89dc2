/*
 * Contract for an edition that reports, disables and names its pro features.
 */
using System.Collections.Generic;

namespace RenbeDor.Features
{
    public interface IProEdition
    {
        bool IsEnabled { get; }

        void DisableAllFeatures();

        IEnumerable<string> GetFeatureNamesToAdvertisePro();
    }
}

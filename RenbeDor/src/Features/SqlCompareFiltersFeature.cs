/*
 * Tracks one pro feature through a single string project setting and treats any non-blank value as
 * enabled; Disable deletes the setting rather than writing an empty value. The name is an upsell
 * message, and rosette visibility comes from the injected sentry.
 */
using RenbeDor.Licensing;
using RenbeDor.Settings;

namespace RenbeDor.Features
{
    /// <summary>
    /// Provides functionality for the SqlCompareFilters pro feature.
    /// </summary>
    public class SqlCompareFiltersFeature: IProFeature
    {
        private const string SqlCompareFiltersName = "ExcludeObjectsFromImport";
        private readonly IProjectSettingsStorage _storage;
        private readonly ISentry _sentry;

        public SqlCompareFiltersFeature(IProjectSettingsStorage storage, ISentry sentry)
        {
            _storage = storage;
            _sentry = sentry;
        }

        public string Name
        {
            get { return FeatureUpsellMessages.SqlCompareFiltersUpsell; }
        }

        public Changeable<bool> ShouldShowRosette
        {
            get { return _sentry.ShouldShowRosettes; }
        }

        public bool IsEnabled
        {
            get
            {
                // Whitespace-only text reads as disabled, the same as null or empty.
                return !string.IsNullOrWhiteSpace(_storage.GetString(SqlCompareFiltersName));
            }
        }

        public void Disable()
        {
            _storage.Remove(SqlCompareFiltersName);
        }
    }
}

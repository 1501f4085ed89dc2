/*
 * Tracks one pro feature through a single string project setting: IsEnabled reads it and Disable
 * removes it from storage. The name is an upsell message, and rosette visibility passes through
 * from the injected sentry.
 */
using RenbeDor.Licensing;
using RenbeDor.Settings;

namespace RenbeDor.Features
{
    /// <summary>
    /// Provides functionality for the ClrAssemblies pro feature.
    /// </summary>
    public class ClrAssembliesFeature : IProFeature
    {
        private const string ClrAssembliesName = "AdditionalScriptFolders";
        private readonly IProjectSettingsStorage _storage;
        private readonly ISentry _sentry;

        public ClrAssembliesFeature(IProjectSettingsStorage storage, ISentry sentry)
        {
            _storage = storage;
            _sentry = sentry;
        }

        public string Name
        {
            get { return FeatureUpsellMessages.ClrAssembliesUpsell; }
        }

        public Changeable<bool> ShouldShowRosette
        {
            get { return _sentry.ShouldShowRosettes; }
        }

        public bool IsEnabled
        {
            get
            {
                // Any text other than whitespace counts as enabled; null, empty and blank values
                // all read as off.
                return !string.IsNullOrWhiteSpace(_storage.GetString(ClrAssembliesName));
            }
        }

        public void Disable()
        {
            _storage.Remove(ClrAssembliesName);
        }
    }
}

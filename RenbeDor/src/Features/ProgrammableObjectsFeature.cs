/*
 * Represents a pro feature whose state is one nullable boolean project setting: IsEnabled reports
 * it, and Disable stores an explicit false, so the key stays present after disabling. The name
 * comes from an upsell message and rosette visibility from the injected sentry.
 */
using RenbeDor.Licensing;
using RenbeDor.Settings;

namespace RenbeDor.Features
{
    /// <summary>
    /// Provides functionality for the ProgrammableObjects pro feature.
    /// </summary>
    public class ProgrammableObjectsFeature : IProFeature
    {
        private const string ProgrammableObjectsName = "DeployChangesForProgrammableObjects";
        private readonly IProjectSettingsStorage _storage;
        private readonly ISentry _sentry;

        public ProgrammableObjectsFeature(IProjectSettingsStorage storage, ISentry sentry)
        {
            _storage = storage;
            _sentry = sentry;
        }

        public string Name
        {
            get { return FeatureUpsellMessages.ProgrammableObjectsUpsell; }
        }

        public Changeable<bool> ShouldShowRosette
        {
            get { return _sentry.ShouldShowRosettes; }
        }

        public bool IsEnabled
        {
            get
            {
                return GetPropertyValue();
            }
        }

        public void Disable()
        {
            _storage.Save(ProgrammableObjectsName, false);
        }

        private bool GetPropertyValue()
        {
            bool? setting = _storage.GetBoolean(ProgrammableObjectsName);
            // Null, meaning nothing was stored, and false both read as disabled; only a stored
            // true enables the feature.
            return setting.HasValue && setting.GetValueOrDefault();
        }
    }
}

/*
 * Holds two licensing GUIs and forwards each licence call to one of them, chosen anew on every
 * call: the embedded one while the built-in flag is set and the client app is not installed, the
 * classic one otherwise. Update events from both inner clients are raised again as this object's
 * own event. Callback registration and disposal go to both, so whichever one is picked later is
 * already set up.
 */
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim;
using ZalriLio.Client.ActivationPluginShim.Providers;

namespace ZalriLio.Client.Shims.Common
{
    /// <summary>
    /// Routes every call to the embedded sign-in client when the built-in providers can licence the
    /// product and the ZalriLio Client app is not installed, and to the classic client otherwise.
    /// </summary>
    public class LicensingClientGuiMultiplexer : ILicensingClientGui
    {
        private readonly ILicensingClientGui m_Classic;
        private readonly ILicensingClientGui m_Embedded;
        private readonly IZalrilioClientInformationProvider m_ClientInformationProvider;
        private readonly bool m_BuiltInCanProvideLicence;

        public LicensingClientGuiMultiplexer(ILicensingClientGui classic, ILicensingClientGui embedded,
            IZalrilioClientInformationProvider clientInformationProvider, bool builtInCanProvideLicence)
        {
            m_Classic = classic;
            m_Embedded = embedded;
            m_ClientInformationProvider = clientInformationProvider;
            m_BuiltInCanProvideLicence = builtInCanProvideLicence;
            // Both subscriptions are needed because Current can switch between calls, and updates
            // from either inner client must still reach this object's listeners.
            m_Classic.LicenceUpdated += licence => LicenceUpdated?.Invoke(licence);
            m_Embedded.LicenceUpdated += licence => LicenceUpdated?.Invoke(licence);
        }

        public event LicensingClient.LicenceUpdatedHandler LicenceUpdated;

        private ILicensingClientGui Current
        {
            // This is worked out on each access and never cached, so once IsClientInstalled starts
            // returning true, later calls go to the classic client.
            get { return m_BuiltInCanProvideLicence && !m_ClientInformationProvider.IsClientInstalled() ? m_Embedded : m_Classic; }
        }

        public Licence GetLicence() => Current.GetLicence();

        public Licence Activate(string token = null) => Current.Activate(token);

        public Licence Deactivate() => Current.Deactivate();

        public AuthorizationInformation GetAuthorizationInformation() => Current.GetAuthorizationInformation();

        public void ShowManagementUi(bool modal = true) => Current.ShowManagementUi(modal);

        public void AddLicenseStateCheckedCallback(LicenseStateCallback licenseStateStateCallback)
        {
            m_Classic.AddLicenseStateCheckedCallback(licenseStateStateCallback);
            m_Embedded.AddLicenseStateCheckedCallback(licenseStateStateCallback);
        }

        public void Dispose()
        {
            m_Classic.Dispose();
            m_Embedded.Dispose();
        }
    }
}

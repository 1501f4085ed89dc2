// Stand-in for the maker's classic licensing UI (ZalriLio.Client.Shims.Common): the ZalriLio Client finder, its connection tracker, the offline page and the web-page licensing GUI.
using System;
using Microsoft.Win32;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.Shims.Common
{
    /// <summary>Finds the local ZalriLio Client app through the endpoint it registers under HKCU.</summary>
    public class ClientFinder
    {
        public Uri FindClientEndpoint()
        {
            var value = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\ZalriLio\Client", "Endpoint", null) as string;
            Uri endpoint;
            return Uri.TryCreate(value, UriKind.Absolute, out endpoint) ? endpoint : null;
        }
    }

    public class ClientConnectionTracker
    {
        private readonly ClientFinder m_ClientFinder;

        public ClientConnectionTracker(ClientFinder clientFinder)
        {
            m_ClientFinder = clientFinder;
        }

        public Uri ClientEndpoint => m_ClientFinder.FindClientEndpoint();
    }

    public class StaticPageProvider : IStaticPageProvider
    {
        public string ProvideClientNotContactablePage()
        {
            return "<html><body><h3>The ZalriLio Client can't be contacted</h3>" +
                   "<p>Licences are managed by the ZalriLio Client, which isn't running on this computer.</p>" +
                   "<p><a href=\"closedialog.html\">Close</a></p></body></html>";
        }
    }

    /// <summary>Shows the licensing pages of the ZalriLio Client, or the offline page when it can't be reached.</summary>
    public class LicensingClientGui : ILicensingClientGui
    {
        private readonly LicensingClient m_LicensingClient;
        private readonly ILicensingDialogFactory m_DialogFactory;
        private readonly ClientConnectionTracker m_Tracker;
        private readonly IStaticPageProvider m_StaticPageProvider;
        private readonly LicenceEventCache m_LicenceEventCache;

        public LicensingClientGui(LicensingClient licensingClient, ILicensingDialogFactory dialogFactory, ClientConnectionTracker tracker,
            ProductInformation productInformation, IStaticPageProvider staticPageProvider, LicenceEventCache licenceEventCache, IZalriLioClientLogger log)
        {
            m_LicensingClient = licensingClient;
            m_DialogFactory = dialogFactory;
            m_Tracker = tracker;
            m_StaticPageProvider = staticPageProvider;
            m_LicenceEventCache = licenceEventCache;
            m_LicensingClient.LicenceUpdated += licence => Publish(licence);
        }

        public event LicensingClient.LicenceUpdatedHandler LicenceUpdated;

        public Licence GetLicence()
        {
            return Publish(m_LicensingClient.GetLicence());
        }

        public Licence Activate(string token = null) => m_LicensingClient.Activate(token);

        public Licence Deactivate() => m_LicensingClient.Deactivate();

        public AuthorizationInformation GetAuthorizationInformation() => m_LicensingClient.GetAuthorizationInformation();

        public void AddLicenseStateCheckedCallback(LicenseStateCallback licenseStateStateCallback)
        {
            m_LicensingClient.AddLicenseStateCheckedCallback(licenseStateStateCallback);
        }

        public void ShowManagementUi(bool modal = true)
        {
            var endpoint = m_Tracker.ClientEndpoint;
            var dialog = endpoint != null
                ? m_DialogFactory.CreateDialog(endpoint, 600, 450, m_StaticPageProvider)
                : m_DialogFactory.CreateDialog(m_StaticPageProvider.ProvideClientNotContactablePage(), 600, 450, m_StaticPageProvider);
            dialog.OnClosed(() => GetLicence());
            if (modal)
            {
                dialog.DisplayModal();
                dialog.Dispose();
            }
            else
            {
                dialog.OnClosed(dialog.Dispose);
                dialog.DisplayModeless();
            }
        }

        public void Dispose()
        {
            m_LicensingClient.Dispose();
        }

        private Licence Publish(Licence licence)
        {
            if (m_LicenceEventCache.HasChanged(licence))
            {
                LicenceUpdated?.Invoke(licence);
            }
            return licence;
        }
    }
}

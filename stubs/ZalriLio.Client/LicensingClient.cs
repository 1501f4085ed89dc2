// Stand-in for the maker's licensing client (LicensingClient) and its licence server, which always refuses: every licence is unactivated, with no trial and no features.
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Licensing;
using ZalriLio.Client.ActivationPluginShim.Providers;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim
{
    public class LicensingClient : ILicensingClient
    {
        public delegate void LicenceUpdatedHandler(Licence licence);

        private readonly ProductInformation m_ProductInformation;
        private readonly IZalriLioClientLogger m_Log;
        private readonly LicenceFactory m_LicenceFactory = new LicenceFactory(new UtcNowProvider());
        private readonly IList<LicenseStateCallback> m_Callbacks = new List<LicenseStateCallback>();

        public LicensingClient(ProductInformation productInformation, IZalriLioClientLogger log)
        {
            m_ProductInformation = productInformation;
            m_Log = log;
        }

        public event LicenceUpdatedHandler LicenceUpdated;

        public Licence GetLicence()
        {
            var information = AskLicenceServer();
            var state = LicenceUpdatedInformationProvider.GetLicenceStateInformation(null, information);
            foreach (var callback in m_Callbacks)
            {
                callback(state.IdentifiableInformation, state.NonIdentifiableInformation);
            }
            return m_LicenceFactory.CreateLicence(information, m_ProductInformation);
        }

        public Licence Activate(string token = null)
        {
            var licence = GetLicence();
            LicenceUpdated?.Invoke(licence);
            return licence;
        }

        public Licence Deactivate()
        {
            return Activate();
        }

        /// <summary>The ZalriLio Client desktop app holds no sign-in here.</summary>
        public AuthorizationInformation GetAuthorizationInformation()
        {
            return new AuthorizationInformation { IsAuthorized = false };
        }

        public void AddLicenseStateCheckedCallback(LicenseStateCallback licenseStateStateCallback)
        {
            m_Callbacks.Add(licenseStateStateCallback);
        }

        public void Dispose()
        {
        }

        private LicenceInformation AskLicenceServer()
        {
            m_Log.Info(string.Format("The licence server refused a licence for product {0}.", m_ProductInformation.ProductCode));
            return new LicenceInformation(LicenceState.Unlicensed, "Not activated", Enumerable.Empty<LicensedProduct>(), Enumerable.Empty<IUsageConstraint>());
        }
    }
}

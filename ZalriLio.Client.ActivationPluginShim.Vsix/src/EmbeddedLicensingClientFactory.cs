/*
 * Builds and wires the object graph behind the embedded licensing client and returns it as an
 * ILicensingClientGui. It checks four of its arguments for null, then builds, in order, a per-user
 * token repository, the offline, endpoint and anonymous-status providers, a login checker and a
 * login manager. A dialog controller and a browser callback are built on top of these. One login
 * manager instance is shared by the returned GUI and the dialog controller, so a login completed
 * in the dialog changes what the GUI later reports as the licence.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Providers;
using ZalriLio.Client.ActivationPluginShim.UI.Common;
using ZalriLio.Client.ActivationPluginShim.Vsix.Dependencies;
using ZalriLio.Client.ActivationPluginShim.Vsix.Login;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Configuration;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;
using Zalrilio.Client.Common.TokenRepository;

namespace ZalriLio.Client.ActivationPluginShim.Vsix
{
    public static class EmbeddedLicensingClientFactory
    {
        /// <summary>
        /// Throws ArgumentNullException for the first null among the four checked arguments.
        /// owningWindow is handed only to the dialog factory and is used as the owner of each
        /// dialog it creates.
        /// </summary>
        public static ILicensingClientGui CreateEmbeddedLicensingClient(IWin32Window owningWindow,
                                                                        ILicenceInformationProvider licenceInformationProvider,
                                                                        ProductInformation productInformation,
                                                                        IZalriLioClientLogger rgcLogger,
                                                                        IZalrilioClientInformationProvider zalrilioClientInformationProvider)
        {
            if (licenceInformationProvider == null)
            {
                throw new ArgumentNullException("licenceInformationProvider");
            }
            if (productInformation == null)
            {
                throw new ArgumentNullException("productInformation");
            }
            if (rgcLogger == null)
            {
                throw new ArgumentNullException("rgcLogger");
            }
            if (zalrilioClientInformationProvider == null)
            {
                throw new ArgumentNullException("zalrilioClientInformationProvider");
            }

            var tokenRepositoryFactory = new TokenRepositoryFactory(rgcLogger);
            // Tokens are stored per Windows account, keyed by the current user name and domain
            // name. The DualModeTokenRepository wrapper also receives the client information
            // provider.
            var useTokenRepository = new DualModeTokenRepository(tokenRepositoryFactory.GetUserRepository(Environment.UserName, Environment.UserDomainName), zalrilioClientInformationProvider);
            var offlineProvider = new MachineHashProvider();
            var productLoginEndpointProvider = new ProductLoginEndpointProvider();
            // Whether the client runs anonymously is read from a boolean flag stored under the
            // registry path built by GetRgcRegistryKey.
            var anonymousStatusProvider = new AnonymousStatusProvider(new RegistryBooleanFlagRepository(GetRgcRegistryKey(), new ZalriLio.Client.ActivationPlugin.Shared.RegistryManager(), rgcLogger));
            var userDataProvider = new UserDataProvider(offlineProvider, productInformation);
            var loginServiceChecker = new LoginServiceChecker(productLoginEndpointProvider, anonymousStatusProvider);
            // This same instance is passed to both the dialog controller and the GUI below, so
            // both see the same login state.
            var loginManager = new LoginManager(useTokenRepository, loginServiceChecker, userDataProvider, rgcLogger);

            var usersBrowserController = new UsersBrowserController();
            var authenticationDialogController = new AuthenticationDialogController(loginManager, productLoginEndpointProvider, usersBrowserController, rgcLogger);
            var browserCallback = new BrowserCallback(rgcLogger);
            IUtcNowProvider utcNowProvider = new UtcNowProvider();

            // The lambda creates a fresh GraphicsInspector each time a dialog is made, because the
            // dialog factory disposes each inspector after it has read the scaling.
            return new EmbeddedLicensingClientGui(new AuthenticationDialogFactory(owningWindow, () => { return new GraphicsInspector(); },
                                                                                  authenticationDialogController, browserCallback),
                                                  loginManager, licenceInformationProvider, productInformation, utcNowProvider);
        }

        /// <summary>
        /// Builds the registry path from the fixed "ZalriLio\Client\ActivationPlugin" subpath
        /// through RegistryProviderBase.GetSoftwarePath.
        /// </summary>
        static string GetRgcRegistryKey()
        {
            return RegistryProviderBase.GetSoftwarePath(@"ZalriLio\Client\ActivationPlugin");
        }
    }
}

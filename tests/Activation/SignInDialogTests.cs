/*
 * Drives the sign-in dialog by feeding navigation URIs to its controller, then checks the dialog's
 * view and the token stored for the test user. Each test instance gets a unique user name, so its
 * token lands in a registry subkey of its own. Dispose logs out, disposes the dialog and deletes
 * that subkey. To read the token back, the test reopens a repository for the same user.
 */
using System;
using Xunit;
using ZalriLio.Client.ActivationPluginShim.Providers;
using ZalriLio.Client.ActivationPluginShim.UI.Common;
using ZalriLio.Client.ActivationPluginShim.Vsix.Dependencies;
using ZalriLio.Client.ActivationPluginShim.Vsix.Login;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using ZalriLio.Client.ActivationPlugin.Shared;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Configuration;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;
using Zalrilio.Client.Common.TokenRepository;

namespace RenbeDor.Tests.Activation
{
    /// <summary>
    /// The sign-in dialog joined as EmbeddedLicensingClientFactory joins it, with a token store of a
    /// test account of its own; the browser's events are handed to the controller as the dialog does.
    /// </summary>
    [Collection("Windows Forms")]
    public class SignInDialogTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so the new GUID keeps each test's stored token
        /// apart from every other test and every other run.
        /// </summary>
        private readonly string m_User = "activation-test-" + Guid.NewGuid().ToString("N");
        private readonly NullLogger m_Log = new NullLogger();
        private readonly ProductLoginEndpointProvider m_Endpoints = new ProductLoginEndpointProvider();
        private readonly ProductInformation m_Product = new ProductInformation { ProductCode = 56, ProductName = "RenbeDor", MajorVersion = 1 };
        private readonly LoginManager m_LoginManager;
        private readonly AuthenticationDialogController m_Controller;
        private readonly WinformsAuthenticationDialog m_Dialog;

        /// <summary>
        /// Objects are wired in dependency order: client information and the user's token
        /// repository feed the LoginManager, the controller uses the LoginManager, and the dialog
        /// factory receives the controller. The factory's result is cast to the WinForms dialog so
        /// that CurrentView can be read.
        /// </summary>
        public SignInDialogTests()
        {
            var clientInformation = new ZalrilioClientInformationProvider(m_Product, null, () => null, m_Log);
            var tokens = new DualModeTokenRepository(new TokenRepositoryFactory(m_Log).GetUserRepository(m_User, "tests"), clientInformation);
            // The anonymous-status flag is read through a real RegistryManager at the activation
            // plugin's software path, not through a test double.
            var anonymous = new AnonymousStatusProvider(new RegistryBooleanFlagRepository(RegistryProviderBase.GetSoftwarePath(@"ZalriLio\Client\ActivationPlugin"), new RegistryManager(), m_Log));
            m_LoginManager = new LoginManager(tokens, new LoginServiceChecker(m_Endpoints, anonymous), new UserDataProvider(new MachineHashProvider(), m_Product), m_Log);
            m_Controller = new AuthenticationDialogController(m_LoginManager, m_Endpoints, new UsersBrowserController(), m_Log);
            m_Dialog = (WinformsAuthenticationDialog)new AuthenticationDialogFactory(null, () => new GraphicsInspector(), m_Controller, new BrowserCallback(m_Log)).CreateAuthenticationDialog();
        }

        [Fact]
        public void ReachingTheHoldingUrlWithATokenConfirmsAndStoresTheToken()
        {
            // Reaching only the register endpoint moves the dialog to the Authentication view and
            // stores nothing.
            m_Controller.OnNavigated(m_Dialog, new Uri(m_Endpoints.GetRegisterEndpoint()));
            Assert.Equal(View.Authentication, m_Dialog.CurrentView);

            // The holding URL carries the token and a URL-encoded display name (%40 decodes to @);
            // reaching it should switch the dialog to Confirmation and store both values.
            m_Controller.OnNavigated(m_Dialog, new Uri(m_Endpoints.GetHoldingEndpoint() + "?authorizationToken=tok-123&displayName=ann%40example.com"));

            Assert.Equal(View.Confirmation, m_Dialog.CurrentView);
            // A newly opened repository for the same user and "tests", keyed by this machine's
            // registration information, reads back what the login wrote, so the assertions check
            // stored state.
            var stored = new TokenRepositoryFactory(m_Log).GetUserRepository(m_User, "tests").Get(new UserDataProvider(new MachineHashProvider(), m_Product).GetRegistrationInformation());
            Assert.Equal("tok-123", stored.Value);
            Assert.Equal("ann@example.com", stored.DisplayName);
        }

        [Fact]
        public void AHoldingUrlWithoutADisplayNameShowsAnErrorThatLaterNavigationKeeps()
        {
            // Without a displayName the holding URL leads to the Error view; the later navigation
            // to the login endpoint must leave that view in place, and no login is recorded.
            m_Controller.OnNavigated(m_Dialog, new Uri(m_Endpoints.GetHoldingEndpoint() + "?authorizationToken=tok-123"));
            m_Controller.OnNavigated(m_Dialog, new Uri(m_Endpoints.GetLoginEndpoint()));

            Assert.Equal(View.Error, m_Dialog.CurrentView);
            Assert.False(m_LoginManager.IsLoggedIn());
        }

        /// <summary>
        /// The false argument lets the subkey deletion pass silently when no token was ever stored,
        /// as in the error test.
        /// </summary>
        public void Dispose()
        {
            m_LoginManager.Logout();
            m_Dialog.Dispose();
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\ZalriLio\Client\Tokens\tests\" + m_User, false);
        }

        private sealed class NullLogger : IZalriLioClientLogger
        {
            public void Info(string message) { }
            public void Warn(string message, Exception exception) { }
            public void Error(string message) { }
            public void Error(string message, Exception exception) { }
        }
    }
}

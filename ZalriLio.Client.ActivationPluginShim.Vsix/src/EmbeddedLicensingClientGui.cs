/*
 * Acts as the licensing client when licensing is embedded: licences come from a login check or an
 * information provider, not from activation. GetLicence chooses either a synthetic "login
 * required" licence or the provider's licence information. It then passes that choice to every
 * registered state callback and turns it into a Licence through a LicenceFactory. Activate and
 * Deactivate always throw, and ShowManagementUi opens a new authentication dialog from the
 * injected factory. The login manager is shared with that dialog's controller, so logging in there
 * changes the next GetLicence result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Licensing;
using ZalriLio.Client.ActivationPluginShim.Providers;
using ZalriLio.Client.ActivationPluginShim.Vsix.Login;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.Vsix
{
    sealed class EmbeddedLicensingClientGui : ILicensingClientGui
    {
        readonly IAuthenticationDialogFactory m_AuthenticationDialogFactory;
        private readonly ILoginManager m_LoginManager;
        private readonly ILicenceInformationProvider m_LicenceInformationProvider;
        private readonly ProductInformation m_ProductInformation;
        private readonly LicenceFactory m_LicenceFactory;
        /// <summary>
        /// Callbacks are kept in the order they were added and are never removed. A callback added
        /// twice runs twice on every GetLicence call.
        /// </summary>
        readonly IList<LicenseStateCallback> m_LicenseStateCallbacks = new List<LicenseStateCallback>();

        public EmbeddedLicensingClientGui(IAuthenticationDialogFactory authenticationDialogFactory, ILoginManager loginManager,
            ILicenceInformationProvider licenceInformationProvider, ProductInformation productInformation, IUtcNowProvider utcNowProvider)
        {
            if (authenticationDialogFactory == null)
            {
                throw new ArgumentNullException("authenticationDialogFactory");
            }
            if (loginManager == null)
            {
                throw new ArgumentNullException("loginManager");
            }
            if (licenceInformationProvider == null)
            {
                throw new ArgumentNullException("licenceInformationProvider");
            }
            if (productInformation == null)
            {
                throw new ArgumentNullException("productInformation");
            }
            if (utcNowProvider == null)
            {
                throw new ArgumentNullException("utcNowProvider");
            }

            m_AuthenticationDialogFactory = authenticationDialogFactory;
            m_LoginManager = loginManager;
            m_LicenceInformationProvider = licenceInformationProvider;
            m_ProductInformation = productInformation;
            // The LicenceFactory gets the clock provider, so any time-based parts of the created
            // licence come from utcNowProvider.
            m_LicenceFactory = new LicenceFactory(utcNowProvider);
        }

        public Licence GetLicence()
        {
            LicenceInformation licenceInformation;
            // The synthetic licence is used only when the user is logged out and login is
            // available. Otherwise the provider is asked: logged in, or logged out with login
            // unavailable. For example, when logged out with the login service unavailable, the
            // provider's licence information is still returned.
            if (!m_LoginManager.IsLoggedIn() && m_LoginManager.IsLoginAvailable())
            {
                licenceInformation = LoginRequiredLicenceInformation();
            }
            else
            {
                licenceInformation = m_LicenceInformationProvider.GetLicenceInformation(m_ProductInformation);

            }
            // Callbacks run before the Licence is created, so an exception thrown by a callback
            // propagates and no licence is returned.
            ReportLicenseStateChecked(licenceInformation);
            return m_LicenceFactory.CreateLicence(licenceInformation, m_ProductInformation);
        }

        /// <summary>
        /// Always throws; the token argument is not read.
        /// </summary>
        public Licence Activate(string token = null)
        {
            throw new InvalidOperationException("EmbeddedLicensingClientGui does not support Activate()");
        }

        public Licence Deactivate()
        {
            throw new InvalidOperationException("EmbeddedLicensingClientGui does not support Deactivate()");
        }

        public AuthorizationInformation GetAuthorizationInformation()
        {
            return m_LoginManager.GetAuthorizationInformation();
        }
        public void AddLicenseStateCheckedCallback(LicenseStateCallback licenseStateStateCallback)
        {
            m_LicenseStateCallbacks.Add(licenseStateStateCallback);
        }

        public event LicensingClient.LicenceUpdatedHandler LicenceUpdated;

        public void Dispose()
        {
        }

        /// <summary>
        /// A modal dialog is disposed when this method returns; a modeless dialog stays open after
        /// this method returns.
        /// </summary>
        public void ShowManagementUi(bool modal = true)
        {
            // A new dialog is created on every call, so the controller's OnInitialised logic
            // decides the view each time.
            var authenticationDialog = m_AuthenticationDialogFactory.CreateAuthenticationDialog();
            if (modal)
            {
                using (authenticationDialog)
                {
                    authenticationDialog.DisplayModal();
                }
            }
            else
            {
                authenticationDialog.DisplayModeless();
            }
        }

        private LicenceInformation LoginRequiredLicenceInformation()
        {
            // The synthetic licence has one product carrying a single "LoginRequired" feature, the
            // RequiresAuthenticationFailed state and no usage constraints.
            var licensedProduct = new LicensedProduct(m_ProductInformation, new [] { new ProductFeature("LoginRequired") });
 
            return new LicenceInformation(LicenceState.RequiresAuthenticationFailed, "Login required", 
                new List<LicensedProduct>{licensedProduct}, Enumerable.Empty<IUsageConstraint>())    ;
        }

        void ReportLicenseStateChecked(LicenceInformation licenceInformation)
        {
            var authorization = m_LoginManager.GetAuthorizationInformation();
            // When there is no authorization information, null is passed as the token.
            var licenceStateInformation = LicenceUpdatedInformationProvider.GetLicenceStateInformation(authorization != null ? authorization.AuthorizationToken : null, licenceInformation);

            // All callbacks get the same identifiable and non-identifiable parts, computed once
            // per check.
            foreach (var callback in m_LicenseStateCallbacks)
            {
                callback(licenceStateInformation.IdentifiableInformation, licenceStateInformation.NonIdentifiableInformation);
            }
        }
    }
}

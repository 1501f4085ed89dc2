/*
 * Drives an embedded-browser authentication dialog as a web login flow. On start it shows either
 * the logged-in user with a Logout view or the remote registration page. It then reacts to the
 * dialog's navigation events: links flagged openInBrowser go to an external browser, other
 * navigations show a Progress view, and a page load shows the Authentication view. A load whose
 * URL begins with the holding endpoint counts as the end of the flow, and its authorizationToken
 * and displayName query values are passed to the login manager. Every error goes through
 * DisplayError, which switches to the Error view. After that, ShowDialogView ignores any later
 * view change requested through this class.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using ZalriLio.Client.ActivationPluginShim.Vsix.Dependencies;
using ZalriLio.Client.ActivationPluginShim.Vsix.Login;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Configuration;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI
{
    /// <summary>
    /// Holds no state of its own beyond injected services; the current view is read from the dialog
    /// each time.
    /// </summary>
    internal sealed class AuthenticationDialogController : IAuthenticationDialogController
    {
        private readonly ILoginManager m_LoginManager;
        private readonly IZalriLioClientLogger m_Log;
        private readonly IProductLoginEndpointProvider m_ProductLoginEndpointProvider;
        private readonly IBrowserController m_BrowserController;

        public AuthenticationDialogController(ILoginManager loginManager, IProductLoginEndpointProvider productLoginEndpointProvider,
            IBrowserController browserController, IZalriLioClientLogger log)
        {
            if (loginManager == null)
            {
                throw new ArgumentNullException("loginManager");
            }
            if (productLoginEndpointProvider == null)
            {
                throw new ArgumentNullException("productLoginEndpointProvider");
            }
            if (browserController == null)
            {
                throw new ArgumentNullException("browserController");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            m_LoginManager = loginManager;
            m_Log = log;
            m_ProductLoginEndpointProvider = productLoginEndpointProvider;
            m_BrowserController = browserController;
        }

        /// <summary>
        /// A logged-out user is sent to the register endpoint, not the login endpoint. Only
        /// OnLogout leads to the login endpoint.
        /// </summary>
        public void OnInitialised(IAuthenticationDialog dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            if (m_LoginManager.IsLoggedIn())
            {
                SetViewAuthenticatedUserDescriptor(dialog);
                ShowDialogView(dialog, View.Logout);
            }
            else
            {
                SetViewToAuthenticationRegister(dialog);
            }
        }

        /// <summary>
        /// Returns false when the URI carried openInBrowser=true and was handed to the external
        /// browser. Any other navigation switches to Progress and returns true.
        /// </summary>
        public bool OnNavigation(IAuthenticationDialog dialog, Uri uri)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            if (HandleNavigation(uri))
            {
                return false;
            }
            ShowDialogView(dialog, View.Progress);
            return true;
        }

        public void OnNavigated(IAuthenticationDialog dialog, Uri uri)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            // Authentication is shown first so that OnReturnFromAuthenticationService can replace
            // it with Confirmation or Error when the holding endpoint is reached.
            ShowDialogView(dialog, View.Authentication);

            // A case-insensitive prefix match: any URL that starts with the holding endpoint
            // string, whatever query follows, is treated as a return from the service.
            if (uri.ToString().StartsWith(
                    m_ProductLoginEndpointProvider.GetHoldingEndpoint(),
                    StringComparison.InvariantCultureIgnoreCase))
            {
                OnReturnFromAuthenticationService(dialog, uri);
            }
        }

        public void OnNavigationError(IAuthenticationDialog dialog, AuthenticationWebBrowserNavigateErrorEventArgs eventArgs)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }
            if (eventArgs == null)
            {
                throw new ArgumentNullException("eventArgs");
            }

            // Only the displayed URL is shortened: a null URL becomes empty, and a 300-character
            // URL is cut to its first 256 characters plus "...", 259 in all.
            var url = eventArgs.Url ?? string.Empty;

            if (url.Length > 256)
            {
                url = url.Substring(0, 256) + "...";
            }

            DisplayError(dialog, string.Format("Failed to navigate to URL '{0}', ", url) +
                    string.Format("a Status Code of '{0}' was returned.", eventArgs.StatusCode));

            m_Log.Error(string.Format("Failed to navigate to URL '{0}', ", eventArgs.Url) +
                    string.Format("a Status Code of '{0}' was returned.", eventArgs.StatusCode));
        }

        public void OnLogout(IAuthenticationDialog dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            // After a successful logout the dialog goes to the login endpoint, so the user can
            // sign in again without registering.
            if (m_LoginManager.Logout())
            {
                SetViewToAuthenticationLogin(dialog);
            }
            else
            {
                DisplayError(dialog, "A failure occurred while attempting to log out the current authenticated user.",
                        m_LoginManager.GetAuthorizationInformation().AuthorizationToken);

                m_Log.Error("A failure occurred while attempting to log out the current authenticated user.");
            }
        }

        public void OnHyperlinkClick(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // An exception from building the Uri from a malformed string, or from Browse itself,
            // is logged as a warning and the dialog stays as it is.
            try
            {
                m_BrowserController.Browse(new Uri(url));
            }
            catch (Exception e)
            {
                // Squash as we don't want to hide the UI on failure.
                m_Log.Warn(string.Format("Unable to browse to external Uri, '{0}'.", url), e);
            }
        }

        private void SetViewToAuthenticationRegister(IAuthenticationDialog dialog)
        {
            try
            {
                var url = m_ProductLoginEndpointProvider.GetRegisterEndpoint();
                SetViewToAuthenticationEndpoint(dialog, url);
            }
            catch (Exception e)
            {
                DisplayError(dialog, "Failed to navigate to product authentication registration endpoint.");

                m_Log.Error("Failed to navigate to product authentication registration endpoint.", e);
            }
        }

        private void SetViewToAuthenticationLogin(IAuthenticationDialog dialog)
        {
            try
            {
                var url = m_ProductLoginEndpointProvider.GetLoginEndpoint();
                SetViewToAuthenticationEndpoint(dialog, url);
            }
            catch (Exception e)
            {
                DisplayError(dialog, "Failed to navigate to the product authentication login endpoint.");

                m_Log.Error("Failed to navigate to the product authentication login endpoint.", e);
            }
        }

        private void SetViewToAuthenticationEndpoint(IAuthenticationDialog dialog, string endpointUrl)
        {
            // The holding endpoint is appended as the return_to value exactly as given, without
            // URL encoding. OnNavigated later recognises the service's return by this same
            // endpoint string.
            var url = new Uri(string.Format("{0}?return_to={1}", endpointUrl, m_ProductLoginEndpointProvider.GetHoldingEndpoint()));

             m_Log.Info(string.Format("Setting authorization URL to: '{0}'.", url));

            dialog.SetAuthenticationUri(url);
        }

        private void SetViewAuthenticatedUserDescriptor(IAuthenticationDialog dialog)
        {
            var authorizationInformation = m_LoginManager.GetAuthorizationInformation();
            // With no authorization information the descriptor is left unchanged; a null display
            // name is shown as an empty string.
            if (authorizationInformation != null)
            {
                dialog.SetAuthenticatedUserDescriptor(authorizationInformation.AuthorizationDisplayName ?? string.Empty);
            }
        }

        private bool HandleNavigation(Uri uri)
        {
            var queryString = ExtractQueryCollection(uri);

            bool openInBrowser;
            // Only a value that bool.TryParse reads as true, such as "true" or "True", counts. A
            // missing flag, "false" or "1" leave the navigation to the embedded browser.
            if (bool.TryParse(queryString["openInBrowser"], out openInBrowser) && openInBrowser)
            {
                // Remove the flag so that we don't use it on the external browser.
                queryString.Remove("openInBrowser");

                // GetLeftPart(UriPartial.Path) drops the query and fragment, and the remaining
                // parameters are re-serialised and URL-encoded by the parsed collection. For
                // example, path?a=1&openInBrowser=true becomes path?a=1, and
                // path?openInBrowser=true becomes just path.
                var url = uri.GetLeftPart(UriPartial.Path);
                var browseUrl = queryString.Count > 0 ? string.Format("{0}?{1}", url, queryString) : url;

                try
                {
                    m_BrowserController.Browse(new Uri(browseUrl));
                }
                catch (Exception e)
                {
                    // Squash as we don't want to hide the UI on failure.
                    m_Log.Warn(string.Format("Unable to browse to external Uri, '{0}'.", browseUrl), e);
                }

                // Reports the navigation as handled even when launching the external browser
                // failed.
                return true;
            }

            return false;
        }

        private void OnReturnFromAuthenticationService(IAuthenticationDialog dialog, Uri uri)
        {
            var queryString = ExtractQueryCollection(uri);
            // A missing parameter reads as null and is passed to Login as it is.
            var token = queryString["authorizationToken"];
            var descriptor = queryString["displayName"];

            if (m_LoginManager.Login(token, descriptor))
            {
                SetViewAuthenticatedUserDescriptor(dialog);
                ShowDialogView(dialog, View.Confirmation);
            }
            else
            {
                var errorMessage = string.Format("A failure occurred while completing authentication. Token: '{0}', ", token) +
                                   string.Format("Descriptor: '{0}'.", descriptor);

                DisplayError(dialog, errorMessage, token);

                m_Log.Error(string.Format("A failure occurred while completing authentication. Descriptor: '{0}'.", descriptor));
            }
        }

        /// <summary>
        /// The optional authorisation string is passed to the dialog next to the description.
        /// </summary>
        private static void DisplayError(IAuthenticationDialog dialog, string errorDescription, string authorisationInformation = null)
        {
            dialog.SetLastErrorDescription(errorDescription, authorisationInformation);
            ShowDialogView(dialog, View.Error);
        }

        /// <summary>
        /// Since DisplayError sets the Error view through here, every later call made by this class
        /// leaves the error on screen. No code in this class switches the view away from Error.
        /// </summary>
        private static void ShowDialogView(IAuthenticationDialog dialog, View view)
        {
            // We should not be able to navigate from an error for the lifetime of the errors visualisation.
            if (dialog.CurrentView == View.Error)
            {
                return;
            }

            dialog.ShowView(view);
        }

        private static NameValueCollection ExtractQueryCollection(Uri uri)
        {
            // Uri.Query includes the leading '?', which HttpUtility.ParseQueryString skips. The
            // keys are then matched case-insensitively.
            return HttpUtility.ParseQueryString(uri.Query);
        }
    }
}

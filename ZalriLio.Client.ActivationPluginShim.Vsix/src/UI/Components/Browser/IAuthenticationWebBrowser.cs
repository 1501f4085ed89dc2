/*
 * Contract for a browser control: navigate with optional extra headers and a POST body, receive
 * navigation errors, and stop navigation.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.Browser
{
	internal interface IAuthenticationWebBrowser
    {
        void NavigateWithHeaders(Uri uri, string existingHeaders = null, byte[] postData = null);
        void OnNavigationError(AuthenticationWebBrowserNavigateErrorEventArgs eventArgs);
		void StopNavigation();
    }
}

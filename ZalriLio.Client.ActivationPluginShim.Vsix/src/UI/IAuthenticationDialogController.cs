/*
 * Callbacks the dialog raises to its controller for initialisation, each navigation step,
 * navigation errors, logout and hyperlink clicks. OnNavigation returns a bool, unlike the others.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI
{
	internal interface IAuthenticationDialogController
    {
        void OnInitialised(IAuthenticationDialog dialog);
        bool OnNavigation(IAuthenticationDialog dialog, Uri uri);
        void OnNavigated(IAuthenticationDialog dialog, Uri uri);
        void OnNavigationError(IAuthenticationDialog dialog, AuthenticationWebBrowserNavigateErrorEventArgs eventArgs);
		void OnLogout(IAuthenticationDialog dialog);
		void OnHyperlinkClick(string url);
	}
}

/*
 * The dialog surface a controller drives. It exposes the current view, sets the authentication
 * address, switches views, and shows user or error text.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI
{
	internal interface IAuthenticationDialog
	{
        View CurrentView { get; }
		void SetAuthenticationUri(Uri uri);
        void ShowView(View view);
        void SetAuthenticatedUserDescriptor(string descriptor);
        void SetLastErrorDescription(string errorDescription, string authenticationIdentifier = null);
	}
}

/*
 * Opens a URI by passing its string form to Process.Start as the thing to start.
 */
using System;
using System.Diagnostics;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Dependencies
{
	internal sealed class UsersBrowserController : IBrowserController
    {
		public void Browse(Uri uri)
        {
            Process.Start(uri.ToString());
        }
    }
}

/*
 * Event data that carries the URL and the status code of a failed navigation. Neither value is
 * checked, so Url may be null.
 */
using System;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events
{
    internal sealed class AuthenticationWebBrowserNavigateErrorEventArgs : EventArgs
    {
        public AuthenticationWebBrowserNavigateErrorEventArgs(string url, int statusCode)
        {
            Url = url;
            StatusCode = statusCode;
        }

        public string Url { get; private set; }

        public int StatusCode { get; private set; }
    }
}

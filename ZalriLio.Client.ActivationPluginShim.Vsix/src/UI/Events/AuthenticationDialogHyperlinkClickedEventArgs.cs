/*
 * Event data that carries the address of a clicked hyperlink. A null address is rejected, while an
 * empty string is accepted.
 */
using System;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events
{
    internal sealed class AuthenticationDialogHyperlinkClickedEventArgs : EventArgs
    {
        public AuthenticationDialogHyperlinkClickedEventArgs(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            Address = address;
        }

        /// <summary>
        /// Set only by the constructor, so it is never null after construction.
        /// </summary>
        public string Address { get; private set; }
    }
}

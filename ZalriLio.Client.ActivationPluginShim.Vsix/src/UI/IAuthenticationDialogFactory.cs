namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI
{
    /// <summary>
    /// Represents the entry point for gaining an authentication dialog
    /// </summary>
    public interface IAuthenticationDialogFactory
    {
        /// <summary>
        /// The dialog returned is disposable, so callers own it and must dispose it.
        /// </summary>
        IDisposableShimDialog CreateAuthenticationDialog();
    }
}

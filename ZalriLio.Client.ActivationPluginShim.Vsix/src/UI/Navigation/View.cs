/*
 * The views the authentication dialog can show, with fixed explicit values.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation
{
    internal enum View
    {
        Authentication = 0,
        Confirmation = 1,
        Error = 2,
        Logout = 3,
        Progress = 4
    }
}

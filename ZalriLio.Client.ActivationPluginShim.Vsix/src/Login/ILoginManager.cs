/*
 * Adds login, logout, logged-in state and authorization information queries on top of the login
 * availability check.
 */
using ZalriLio.Client.ActivationPlugin.Shared;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Login
{
    public interface ILoginManager : ILoginServiceChecker
    {
        bool Login(string loginId, string loginDisplayName);
        bool Logout();
        bool IsLoggedIn();
        AuthorizationInformation GetAuthorizationInformation();
    }
}

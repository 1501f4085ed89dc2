/*
 * A single query that reports whether logging in is currently possible.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.Login
{
    public interface ILoginServiceChecker
    {
        bool IsLoginAvailable();
    }
}

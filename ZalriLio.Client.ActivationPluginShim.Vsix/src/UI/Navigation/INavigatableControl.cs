/*
 * Controls that take the next tab index value and return an int.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation
{
    public interface INavigatableControl
    {
        int AssignTabIndexes(int nextTabIndex);
    }
}

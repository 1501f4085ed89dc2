/*
 * Contract for controls that can reapply their visual style when asked.
 */
namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing
{
	public interface IStyledControl
	{
		void RefreshStyle();
	}
}

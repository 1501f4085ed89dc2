/*
 * Button styles, each carrying a Description string, such as "buttonStyle-primary" for Primary.
 */
using System.ComponentModel;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles
{
	internal enum HoneycombButtonStyle
	{
		[Description("buttonStyle-default")]
		Default,

		[Description("buttonStyle-primary")]
		Primary,

		[Description("buttonStyle-header")]
		Header
	}
}

/*
 * Style colours, each carrying a Description string, such as "errorColor" for Error.
 */
using System.ComponentModel;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles
{
	internal enum HoneycombStyleColor
	{
		[Description("brandRedColor")]
		BrandRed,

		[Description("successColor")]
		Success,

		[Description("errorColor")]
		Error
	}
}

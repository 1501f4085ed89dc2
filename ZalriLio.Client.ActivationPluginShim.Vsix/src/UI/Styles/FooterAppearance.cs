/*
 * Defines two ready-made footer appearances that differ only in border colour: HighContrast takes
 * the system ActiveBorder colour and Normal takes the palette's Gray3. Both share a white
 * background, the default text colour, a primary-gray focus border and the same zero-width
 * constant for both width arguments.
 */
using System.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles
{
	internal static class FooterAppearance
	{
		// ReSharper disable InconsistentNaming
		private const int c_BorderWidth = 0;
		/// <summary>
		/// These colour fields must stay above HighContrast and Normal, because static initializers
		/// run in textual order. Color is a struct, so later changes to the HoneycombColors fields
		/// do not reach appearances that are already built.
		/// </summary>
		private static readonly Color BackColor = HoneycombColors.White;
		private static readonly Color ForeColor = HoneycombColors.DefaultText;
		private static readonly Color FocusBorderColor = HoneycombColors.PrimaryGray;
		// ReSharper restore InconsistentNaming

		public static readonly Appearance HighContrast = new Appearance(BackColor,
		                                                                ForeColor,
		                                                                SystemColors.ActiveBorder,
		                                                                c_BorderWidth,
		                                                                FocusBorderColor,
		                                                                c_BorderWidth);

		public static readonly Appearance Normal = new Appearance(BackColor,
		                                                          ForeColor,
		                                                          HoneycombColors.Gray3,
		                                                          c_BorderWidth,
		                                                          FocusBorderColor,
		                                                          c_BorderWidth);
	}
}

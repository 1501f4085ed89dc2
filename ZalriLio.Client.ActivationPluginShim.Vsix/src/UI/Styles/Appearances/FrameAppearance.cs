/*
 * Provides frame looks: white text on PrimaryGray in normal mode, and the active caption and
 * border system colors in high contrast. Both looks have a 1-pixel border and a zero-width focus
 * border, and both share the PrimaryGray focus color.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances
{
    internal static class FrameAppearance
    {
        private const int c_BorderWidth = 1;
        private const int c_FocusBorderWidth = 0;

        /// <summary>
        /// Shared by both looks, including high contrast, where it is the only color that does not
        /// come from SystemColors.
        /// </summary>
        private static readonly Color FocusBorderColor = HoneycombColors.PrimaryGray;

        /// <summary>
        /// Drawn with the system active caption and active border colors.
        /// </summary>
        public static readonly Appearance HighContrast = new Appearance(
            backColor: SystemColors.ActiveCaption,
            foreColor: SystemColors.ActiveCaptionText,
            borderColor: SystemColors.ActiveBorder,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);

        public static readonly Appearance Normal = new Appearance(
            backColor: HoneycombColors.PrimaryGray,
            foreColor: HoneycombColors.White,
            borderColor: HoneycombColors.PrimaryGray,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);
    }
}

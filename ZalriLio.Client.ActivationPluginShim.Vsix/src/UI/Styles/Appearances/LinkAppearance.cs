/*
 * Provides link looks that differ only in text color: PrimaryBlue normally, Blue3 on hover, and
 * the system HotTrack color in high contrast. The white background, gray border and zero widths
 * are shared, and HoneycombStyles reads only ForeColor from these.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances
{
    internal static class LinkAppearance
    {
        private const int c_BorderWidth = 0;
        /// <summary>
        /// Declared above the appearances because static initializers run in textual order.
        /// </summary>
        private static readonly Color BackColor = HoneycombColors.White;
        private static readonly Color BorderColor = HoneycombColors.PrimaryGray;

        /// <summary>
        /// Keeps the white background even in high contrast. Only its text color comes from the
        /// system.
        /// </summary>
        public static readonly Appearance HighContrast = new Appearance(
            backColor: BackColor,
            foreColor: SystemColors.HotTrack,
            borderColor: BorderColor,
            borderWidth: c_BorderWidth,
            focusBorderColor: BorderColor,
            focusBorderWidth: c_BorderWidth);

        /// <summary>
        /// HoneycombStyles applies this color on MouseEnter for links in normal mode.
        /// </summary>
        public static readonly Appearance Hot = new Appearance(
            backColor: BackColor,
            foreColor: HoneycombColors.Blue3,
            borderColor: BorderColor,
            borderWidth: c_BorderWidth,
            focusBorderColor: BorderColor,
            focusBorderWidth: c_BorderWidth);

        /// <summary>
        /// Also used for a link's active and visited colors in HoneycombStyles.
        /// </summary>
        public static readonly Appearance Normal = new Appearance(
            backColor: BackColor,
            foreColor: HoneycombColors.PrimaryBlue,
            borderColor: BorderColor,
            borderWidth: c_BorderWidth,
            focusBorderColor: BorderColor,
            focusBorderWidth: c_BorderWidth);
    }
}

/*
 * Provides the normal and high-contrast looks for general controls. In each look the border
 * matches the background, and one zero constant sets both the border width and the focus width.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances
{
    internal static class ControlAppearance
    {
        private const int c_BorderWidth = 0;

        /// <summary>
        /// Uses the system window colors, so the control follows the active high-contrast scheme.
        /// </summary>
        public static readonly Appearance HighContrast = new Appearance(
            backColor: SystemColors.Window,
            foreColor: SystemColors.WindowText,
            borderColor: SystemColors.Window,
            borderWidth: c_BorderWidth,
            focusBorderColor: SystemColors.WindowText,
            focusBorderWidth: c_BorderWidth);

        /// <summary>
        /// Shown with high contrast off. It is also the fallback background in
        /// StyleProvider.ControlBackgroundColorOrFallback.
        /// </summary>
        public static readonly Appearance Normal = new Appearance(
            backColor: HoneycombColors.White,
            foreColor: HoneycombColors.DefaultText,
            borderColor: HoneycombColors.White,
            borderWidth: c_BorderWidth,
            focusBorderColor: HoneycombColors.DefaultText,
            focusBorderWidth: c_BorderWidth);
    }
}

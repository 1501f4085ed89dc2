/*
 * Defines the looks for the primary button: white text and a 1-pixel white focus outline in every
 * state. The background moves from PrimaryButtonBackground to Blue5 on hover and Blue6 when
 * pressed, with the zero-width border always matching it.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Buttons
{
    internal static class PrimaryAppearance
    {
        private const int c_BorderWidth = 0;
        private const int c_FocusBorderWidth = 1;

        /// <summary>
        /// Must stay above the appearances that read it, because static initializers run in textual
        /// order.
        /// </summary>
        private static readonly Color ForeColor = HoneycombColors.White;
        private static readonly Color FocusBorderColor = HoneycombColors.White;

        public static readonly Appearance Normal = new Appearance(
            backColor: HoneycombColors.PrimaryButtonBackground,
            foreColor: ForeColor,
            borderColor: HoneycombColors.PrimaryButtonBackground,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);

        /// <summary>
        /// Used on hover. Only the background and border color differ from Normal.
        /// </summary>
        public static readonly Appearance Hot = new Appearance(
            backColor: HoneycombColors.Blue5,
            foreColor: ForeColor,
            borderColor: HoneycombColors.Blue5,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);

        /// <summary>
        /// Used while pressed. It is the darkest background of the three states.
        /// </summary>
        public static readonly Appearance Pressed = new Appearance(
            backColor: HoneycombColors.Blue6,
            foreColor: ForeColor,
            borderColor: HoneycombColors.Blue6,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);
    }
}

/*
 * Defines the normal, hover and pressed looks for a default button. Only the background changes
 * between states, to Gray4 on hover and Gray5 when pressed. The border always matches the
 * background and has zero width, while the focus outline is 1 pixel wide in the text color.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Buttons
{
    internal static class DefaultAppearance
    {
        private const int c_BorderWidth = 0;
        private const int c_FocusBorderWidth = 1;

        /// <summary>
        /// Static initializers run in textual order, so these fields must stay above the
        /// appearances that read them. Otherwise those appearances would receive an empty Color.
        /// </summary>
        private static readonly Color ForeColor = HoneycombColors.DefaultText;
        private static readonly Color FocusBorderColor = HoneycombColors.DefaultText;

        public static readonly Appearance Normal = new Appearance(
            backColor: HoneycombColors.DefaultButtonBackground,
            foreColor: ForeColor,
            borderColor: HoneycombColors.DefaultButtonBackground,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);

        /// <summary>
        /// Used on hover. Only the background and border color change from Normal.
        /// </summary>
        public static readonly Appearance Hot = new Appearance(
            backColor: HoneycombColors.Gray4,
            foreColor: ForeColor,
            borderColor: HoneycombColors.Gray4,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);

        /// <summary>
        /// Used while pressed. It keeps the text and focus settings of the other two states.
        /// </summary>
        public static readonly Appearance Pressed = new Appearance(
            backColor: HoneycombColors.Gray5,
            foreColor: ForeColor,
            borderColor: HoneycombColors.Gray5,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_FocusBorderWidth);
    }
}

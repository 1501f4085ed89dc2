/*
 * Defines button looks for high contrast built entirely from SystemColors, so they follow the
 * active Windows color scheme. Each state has a 1-pixel ControlText border and focus outline. One
 * constant sets both the border width and the focus width.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Buttons
{
    internal static class HighContrastAppearance
    {
        private const int c_BorderWidth = 1;

        /// <summary>
        /// Declared above the appearances so that they are set before the static initializers below
        /// read them.
        /// </summary>
        private static readonly Color BorderColor = SystemColors.ControlText;
        private static readonly Color FocusBorderColor = SystemColors.ControlText;

        public static readonly Appearance Normal = new Appearance(
            backColor: SystemColors.ButtonFace,
            foreColor: SystemColors.ControlText,
            borderColor: BorderColor,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_BorderWidth);

        /// <summary>
        /// On hover the colors are inverted: a Highlight background with text in the button face
        /// color.
        /// </summary>
        public static readonly Appearance Hot = new Appearance(
            backColor: SystemColors.Highlight,
            foreColor: SystemColors.ButtonFace,
            borderColor: BorderColor,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_BorderWidth);

        /// <summary>
        /// Pressed keeps the Highlight background but returns to ControlText for the text.
        /// </summary>
        public static readonly Appearance Pressed = new Appearance(
            backColor: SystemColors.Highlight,
            foreColor: SystemColors.ControlText,
            borderColor: BorderColor,
            borderWidth: c_BorderWidth,
            focusBorderColor: FocusBorderColor,
            focusBorderWidth: c_BorderWidth);
    }
}

/*
 * Defines header button looks with white text and a 1-pixel border. The normal state uses
 * PrimaryGray throughout. Hover and pressed both switch the background to Gray7, but hover keeps
 * the PrimaryGray border while pressed also turns the border Gray7. The focus border width is zero
 * in every state.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Buttons
{
    internal static class HeaderAppearance
    {
        private const int c_BorderWidth = 1;
        private const int c_FocusBorderWidth = 0;

        /// <summary>
        /// Must stay above the appearances that read it, because static initializers run in textual
        /// order.
        /// </summary>
        private static readonly Color ForeColor = HoneycombColors.White;

        public static readonly Appearance Normal = new Appearance(
            backColor: HoneycombColors.PrimaryGray,
            foreColor: ForeColor,
            borderColor: HoneycombColors.PrimaryGray,
            borderWidth: c_BorderWidth,
            focusBorderColor: HoneycombColors.PrimaryGray,
            focusBorderWidth: c_FocusBorderWidth);

        /// <summary>
        /// Differs from Pressed only in keeping the PrimaryGray border and focus color.
        /// </summary>
        public static readonly Appearance Hot = new Appearance(
            backColor: HoneycombColors.Gray7,
            foreColor: ForeColor,
            borderColor: HoneycombColors.PrimaryGray,
            borderWidth: c_BorderWidth,
            focusBorderColor: HoneycombColors.PrimaryGray,
            focusBorderWidth: c_FocusBorderWidth);

        public static readonly Appearance Pressed = new Appearance(
            backColor: HoneycombColors.Gray7,
            foreColor: ForeColor,
            borderColor: HoneycombColors.Gray7,
            borderWidth: c_BorderWidth,
            focusBorderColor: HoneycombColors.Gray7,
            focusBorderWidth: c_FocusBorderWidth);
    }
}

/*
 * Supplies Segoe UI fonts, sized in points and either regular or bold, along with shared size
 * values and two shared 9-point fonts.
 */
using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing
{
    internal static class HoneycombFonts
    {
        private const string c_FontName = "Segoe UI";
        private const float c_DefaultFontSize = 9.0F;

        /// <summary>
        /// Each call creates a new Font that belongs to the caller, unlike the shared NormalFont
        /// and BoldFont fields.
        /// </summary>
        public static Font GetNormalFont(float emSize)
        {
            return new Font(
                c_FontName,
                emSize,
                FontStyle.Regular,
                GraphicsUnit.Point,
                0);
        }

        public static Font GetBoldFont(float emSize)
        {
            return new Font(
                c_FontName,
                emSize,
                FontStyle.Bold,
                GraphicsUnit.Point,
                0);
        }

        public static readonly float HeadingOneFontSize = 20.0F;
        public static readonly float SubHeadingFontSize = 13.0F;
        public static readonly float ParagraphFontSize = 12.0F;

        /// <summary>
        /// These instances are created once when the type initializes and are shared by every user,
        /// so disposing one affects all of them.
        /// </summary>
        public static readonly Font NormalFont = GetNormalFont(c_DefaultFontSize);
        public static readonly Font BoldFont = GetBoldFont(c_DefaultFontSize);
    }
}

/*
 * Converts each of the nine ContentAlignment positions into the matching TextFormatFlags,
 * combining one horizontal flag with one vertical flag. Left and Top are the zero defaults, so
 * they never appear as explicit flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing
{
    internal static class TextFormatProvider
    {
        public static TextFormatFlags GetTextFormatFlags(ContentAlignment contentAlignment)
        {
            switch (contentAlignment)
            {
                case ContentAlignment.TopLeft:
                    // Default carries no alignment bits, which places text at the top left.
                    return TextFormatFlags.Default;
                case ContentAlignment.TopCenter:
                    return TextFormatFlags.HorizontalCenter;
                case ContentAlignment.TopRight:
                    return TextFormatFlags.Right;
                case ContentAlignment.MiddleLeft:
                    // VerticalCenter alone keeps the horizontal position at the left default.
                    return TextFormatFlags.VerticalCenter;
                case ContentAlignment.MiddleCenter:
                    return TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                case ContentAlignment.MiddleRight:
                    return TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                case ContentAlignment.BottomLeft:
                    // Bottom alone keeps the horizontal position at the left default.
                    return TextFormatFlags.Bottom;
                case ContentAlignment.BottomCenter:
                    return TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.BottomRight:
                    return TextFormatFlags.Bottom | TextFormatFlags.Right;
                default:
                    // Any other value throws, including combinations of the nine positions, since
                    // none of them matches a case.
                    throw new ArgumentOutOfRangeException("contentAlignment", contentAlignment, null);
            }
        }
    }
}

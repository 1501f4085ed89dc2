/*
 * Holds the colors and border widths for one visual state and paints a dashed focus outline with
 * them. The setters are protected, so only subclasses can change a value after construction. The
 * parameterless constructor gives a white background, default text color, gray borders and zero
 * widths.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances
{
    internal class Appearance
    {
        public Appearance(Color backColor, Color foreColor, Color borderColor, int borderWidth,
            Color focusBorderColor, int focusBorderWidth)
        {
            BackColor = backColor;
            ForeColor = foreColor;
            BorderColor = borderColor;
            BorderWidth = borderWidth;
            FocusBorderColor = focusBorderColor;
            FocusBorderWidth = focusBorderWidth;
        }

        public Appearance() :
            this(
                backColor: HoneycombColors.White,
                foreColor: HoneycombColors.DefaultText,
                borderColor: HoneycombColors.PrimaryGray,
                borderWidth: 0, 
                focusBorderColor: HoneycombColors.PrimaryGray,
                focusBorderWidth: 0)
        {
        }

        public Color BackColor { get; protected set; }

        public Color ForeColor { get; protected set; }

        public Color BorderColor { get; protected set; }

        public int BorderWidth { get; protected set; }

        public Color FocusBorderColor { get; protected set; }

        public int FocusBorderWidth { get; protected set; }

        /// <summary>
        /// Draws the focus outline inset by 2 pixels on each side. Bounds (0, 0, 80, 24) are traced
        /// at (2, 2, 76, 20), following the same corner rounding rules as DrawRectangularPath.
        /// </summary>
        public virtual void PaintFocus(PaintEventArgs args, Rectangle bounds, int cornerRadius = 0)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            using (var pen = new Pen(FocusBorderColor, FocusBorderWidth))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                // Dash and gap lengths are multiples of the pen width: with a width of 1, this
                // gives 2-pixel dashes and 1-pixel gaps.
                pen.DashPattern = new float[] { 2, 1 };
                args.Graphics.DrawRectangularPath(pen, bounds.InflateUniformNew(-2), cornerRadius);
            }
        }
    }
}

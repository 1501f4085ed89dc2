/*
 * Draws, fills or turns into a Region a rectangle whose corners may be rounded. Each public method
 * checks its arguments and passes a lambda to RenderRoundedRectangle. That method builds a
 * temporary GraphicsPath through AddRectangularPath, hands the path to the lambda and disposes the
 * path when the using block ends. Any work on the path, such as creating the Region, must
 * therefore happen inside the callback. The width and height of each corner arc are multiplied by
 * the horizontal and vertical DPI factors that GraphicsInspector reports for the given Graphics.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZalriLio.Client.ActivationPluginShim.UI.Common;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing
{
    internal static class GraphicsExtensions
    {
        /// <summary>
        /// Returns a copy grown by the same amount on every side, so width and height change by
        /// twice the value. A negative value shrinks it: (10, 10, 100, 50) with -2 gives (12, 12,
        /// 96, 46).
        /// </summary>
        public static Rectangle InflateUniformNew(this Rectangle rectangle, int increase)
        {
            return Rectangle.Inflate(rectangle, increase, increase);
        }

        public static void DrawRectangularPath(this Graphics graphics, Pen pen, Rectangle bounds, int radius = 0)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }

            // The pen is used only inside the callback, while the path built by
            // RenderRoundedRectangle is still alive.
            RenderRoundedRectangle(graphics, bounds, radius, graphicsPath => graphics.DrawPath(pen, graphicsPath));
        }

        public static void FillRectanglularPath(this Graphics graphics, Brush brush, Rectangle bounds, int radius = 0)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (brush == null)
            {
                throw new ArgumentNullException("brush");
            }

            RenderRoundedRectangle(graphics, bounds, radius, graphicsPath => graphics.FillPath(brush, graphicsPath));
        }

        public static Region CreateRectangularRegion(this Graphics graphics, Rectangle bounds, int radius = 0)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            // The region is assigned by the callback, which runs inside the using block before the
            // path is disposed.
            Region region = null;

            RenderRoundedRectangle(graphics, bounds, radius, graphicsPath => region = new Region(graphicsPath));

            return region;
        }

        /// <summary>
        /// Builds the outline, runs the optional action on it, then disposes the path. With a null
        /// action the path is built and thrown away.
        /// </summary>
        private static void RenderRoundedRectangle(
            this Graphics graphics, 
            Rectangle bounds,
            int radius,
            Action<GraphicsPath> renderAction = null)
        {
            using (var graphicsPath = new GraphicsPath())
            {
                graphicsPath.AddRectangularPath(graphics, 
                    new RectangleF(bounds.Location, bounds.Size), 
                    Convert.ToSingle(radius));

                if (renderAction == null)
                {
                    return;
                }

                renderAction(graphicsPath);
            }
        }

        private static void AddRectangularPath(
            this GraphicsPath graphicsPath, 
            Graphics graphics, 
            RectangleF bounds, 
            float cornerRadius)
        {
            // A radius of zero or less, or one at least half the shorter side, falls back to a
            // plain rectangle. For bounds of 100 x 40, a radius of 20 gives a plain rectangle and
            // a radius of 19 gives rounded corners. The test uses the unscaled radius, while the
            // arcs below use the DPI-scaled size.
            if (cornerRadius <= 0 || cornerRadius >= (Math.Min(bounds.Width, bounds.Height) / 2))
            {
                graphicsPath.AddRectangle(bounds);
                graphicsPath.CloseFigure();
            }
            else
            {
                // Each corner arc sits inside a box of width and height diameter. With a radius of
                // 10 and a scale of 1, the arc boxes for bounds (0, 0, 100, 40) are 20 x 20 at (0,
                // 0), (80, 0), (80, 20) and (0, 20).
                var diameter = cornerRadius*2.0F;
                // The arc size is scaled by the DPI factors, and the X and Y offsets below use the
                // same scaled size.
                var width = diameter*GraphicsInspector.GetHorizontalDpiAwareScaling(graphics);
                var height = diameter*GraphicsInspector.GetVerticalDpiAwareScaling(graphics);
                var arcSize = new SizeF(width, height);
                // The first arc box starts at the top-left corner. Each later arc moves only one
                // coordinate, going clockwise, and GraphicsPath joins consecutive arcs with
                // straight edges.
                var arc = new RectangleF(bounds.Location, arcSize);

                // top left arc
                graphicsPath.AddArc(arc, 180, 90);

                // top right arc
                arc.X = bounds.Right - width;
                graphicsPath.AddArc(arc, 270, 90);

                // bottom right arc
                arc.Y = bounds.Bottom - height;
                graphicsPath.AddArc(arc, 0, 90);

                // bottom left arc
                arc.X = bounds.Left;
                graphicsPath.AddArc(arc, 90, 90);

                // Closing the figure adds the left edge, from the end of the bottom-left arc back
                // to the start of the top-left arc.
                graphicsPath.CloseFigure();
            }       
        }
    }
}

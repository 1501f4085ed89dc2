/*
 * Makes a tinted copy of an image. A color matrix built from the given color is wrapped in
 * ImageAttributes, and the source is redrawn through it into a new 32-bit ARGB bitmap with the
 * same pixel size and resolution. The input image is left unchanged, and the returned bitmap
 * belongs to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing
{
    internal static class ImageProvider
    {
        public static Image CreateImage(Image image, Color color)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            return CreateImage(image, ImageAttributes(color));
        }

        private static Image CreateImage(Image image, ImageAttributes imageAttributes)
        {
            var imageBitmap = new Bitmap(image);

            var changedImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            // Copies the source DPI so that the new bitmap reports the same resolution as the
            // input.
            changedImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(changedImage))
            {
                // Draws the whole source, measured in pixels, onto the whole new bitmap, applying
                // the color matrix to every pixel.
                graphics.DrawImage(imageBitmap, new Rectangle(new Point(), changedImage.Size), 0, 0,
                    image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
            }

            return changedImage;
        }

        private static ImageAttributes ImageAttributes(Color color)
        {
            var imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix(ColorMatrix(color));

            return imageAttributes;
        }

        /// <summary>
        /// The first four rows are the identity, so each channel and alpha pass through unchanged.
        /// The last row adds the color's channels, scaled to 0..1, to red, green and blue. For pure
        /// red (255, 0, 0), 1.0 is added to red, which saturates it, while green, blue and alpha
        /// are unchanged. A black opaque pixel therefore becomes red, and transparent pixels stay
        /// transparent.
        /// </summary>
        private static ColorMatrix ColorMatrix(Color color)
        {
            float[][] colorMatrix =
            {
                new float[] {1, 0, 0, 0, 0},
                new float[] {0, 1, 0, 0, 0},
                new float[] {0, 0, 1, 0, 0},
                new float[] {0, 0, 0, 1, 0},
                new float[]
                {
                    1*(color.R/255.0F),
                    1*(color.G/255.0F),
                    1*(color.B/255.0F),
                    0, 1
                },
            };

            return new ColorMatrix(colorMatrix);
        }
    }
}

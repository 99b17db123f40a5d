/*
 * Scales an image into a new Bitmap that fits the given width and height, and draws it with
 * high-quality interpolation and compositing settings. When the source is larger than the bounds,
 * only one side is shrunk so the aspect ratio is kept.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace IxraVan
{
    public class BitmapHelper
    {
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            // Zero bounds return null before any Bitmap is created.
            if (image == null || width == 0 || height == 0)
            {
                return null;
            }
            Size size = image.Size;
            if (size.Width != 0 && size.Height != 0)
            {
                // If the image is bigger than the bounds, shrink one side so the image keeps its aspect ratio
                if (size.Width > width || size.Height > height)
                {
                    double ratio = (double)size.Width / size.Height;
                    // Example: 800x400 into 200x200 gives ratio 2, which is above 1, so height
                    // becomes 200/2 = 100. For 300x600 the ratio is 0.5, so width becomes 200*0.5
                    // = 100. The int casts truncate fractions.
                    if (ratio > (double)width / height)
                    {
                        //wider than the bounds so reduce height
                        height = (int)(width / ratio);
                    }
                    else
                    {
                        //taller than the bounds so reduce width
                        width = (int)(height * ratio);
                    }
                }
            }
            // When the source already fits, width and height stay as passed, so the image is drawn
            // to fill the full requested size.
            Rectangle destRect = new Rectangle(0, 0, width, height);
            Bitmap destImage = new Bitmap(width, height);
            // Copies the source DPI so the result keeps the same resolution metadata.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                using (ImageAttributes wrapMode = new ImageAttributes())
                {
                    // Mirrored wrapping keeps bicubic sampling at the edges from blending in
                    // pixels from outside the source.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            // The caller owns the returned Bitmap and disposes it.
            return destImage;
        }
    }
}

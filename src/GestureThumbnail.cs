using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Gesture2Launch
{
    /// <summary>
    /// Pictures of a drawn gesture, for the preview and for the icon saved with a user gesture.
    /// </summary>
    public static class GestureThumbnail
    {
        /// <summary>
        /// Draws the stroke through the points on a transparent width x height image, scaled
        /// evenly and centred so that the whole line, pen included, stays inside the margin.
        /// </summary>
        public static System.Drawing.Image Create(PointF[] points, int width, int height, float margin)
        {
            const float penWidth = 8f;
            float minX = points.Min(p => p.X), maxX = points.Max(p => p.X);
            float minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            float room = 2 * margin + penWidth;
            // A straight horizontal or vertical stroke has no extent on one axis, so only the
            // other one limits the scale.
            float scale = Math.Min(maxX > minX ? (width - room) / (maxX - minX) : float.MaxValue,
                                   maxY > minY ? (height - room) / (maxY - minY) : float.MaxValue);
            if (scale == float.MaxValue)
            {
                scale = 1f;
            }
            float offsetX = (width - (maxX - minX) * scale) / 2 - minX * scale;
            float offsetY = (height - (maxY - minY) * scale) / 2 - minY * scale;
            PointF[] placed = points.Select(p => new PointF(p.X * scale + offsetX, p.Y * scale + offsetY)).ToArray();

            Bitmap image = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(image))
            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(20, 51, 204), penWidth))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;
                g.DrawLines(pen, placed);
            }
            return image;
        }

        /// <summary>
        /// The image as a WPF ImageSource, through a PNG in memory.
        /// </summary>
        public static ImageSource GetImageSource(System.Drawing.Image image)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }
}

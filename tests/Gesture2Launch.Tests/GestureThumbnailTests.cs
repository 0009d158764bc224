using System.Drawing;
using System.Linq;
using Gesture2Launch;
using Xunit;

namespace Gesture2Launch.Tests
{
    public class GestureThumbnailTests
    {
        /// <summary>
        /// An L twice as wide as it is tall, once tiny and far from the origin, once large: both
        /// fill the same box, the height touching the margin and the width centred.
        /// </summary>
        [Fact]
        public void StrokeFillsTheImageInsideTheMarginWhateverItsScaleAndOffset()
        {
            PointF[] shape = { new PointF(0, 0), new PointF(0, 10), new PointF(20, 10) };
            foreach (float scale in new[] { 0.05f, 40f })
            {
                PointF[] points = shape.Select(p => new PointF(p.X * scale + 900, p.Y * scale - 300)).ToArray();
                Bitmap image = (Bitmap)GestureThumbnail.Create(points, 200, 100, 10f);

                Assert.Equal(new Size(200, 100), image.Size);
                Rectangle drawn = DrawnBounds(image);
                // Antialiasing may shade one more pixel row or column at an edge.
                Assert.InRange(drawn.Top, 9, 11);
                Assert.InRange(drawn.Bottom, 89, 91);
                Assert.InRange(drawn.Left - (200 - drawn.Right), -1, 1);
                Assert.InRange(drawn.Width, 140, 160);
            }
        }

        private static Rectangle DrawnBounds(Bitmap image)
        {
            int left = image.Width, top = image.Height, right = -1, bottom = -1;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (image.GetPixel(x, y).A == 0) continue;
                    left = System.Math.Min(left, x);
                    right = System.Math.Max(right, x);
                    top = System.Math.Min(top, y);
                    bottom = System.Math.Max(bottom, y);
                }
            }
            return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }
    }
}

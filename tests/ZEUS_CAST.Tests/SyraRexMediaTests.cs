/*
 * Resizes a 200x100 red PNG through SyraRexMedia and decodes the returned bytes to check size,
 * format and which pixels are red or fill. ResizeImage must letterbox it into a square with a blue
 * fill, and ResizeAndCropImage must cover a tall frame with no fill.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GallaRo;
using Xunit;

namespace ZEUS_CAST.Tests
{
    public class SyraRexMediaTests
    {
        // A 200x100 red picture: wider than the square frames below.
        private static string RedPicture()
        {
            // A fixed file name, rewritten on each call, so both tests use the same picture.
            string file = Path.Combine(Path.GetTempPath(), "SyraRexMediaTests_red.png");
            using (Bitmap bitmap = new Bitmap(200, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Red);
                bitmap.Save(file, ImageFormat.Png);
            }
            return file;
        }

        private static Bitmap Decode(byte[] bytes)
        {
            return new Bitmap(new MemoryStream(bytes));
        }

        /// <summary>
        /// A loose red test, since lossy output moves the colour a little away from pure red.
        /// </summary>
        private static bool IsRed(Color c) => c.R > 230 && c.G < 25 && c.B < 25;

        [Fact]
        public void ResizeImage_LetterboxesIntoExactSizeWithFillAtEdges()
        {
            using (Bitmap result = Decode(SyraRexMedia.ResizeImage(RedPicture(), 60, 60, true, Color.Blue)))
            {
                Assert.Equal(new Size(60, 60), result.Size);
                // 200x100 fits as 60x30, leaving 15 rows of fill above and below.
                Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(59, 59).ToArgb());
                // Row 30 lies inside the red band, rows 15 to 44, which spans all 60 columns.
                Assert.True(IsRed(result.GetPixel(0, 30)));
                Assert.True(IsRed(result.GetPixel(59, 30)));
            }
        }

        [Fact]
        public void ResizeAndCropImage_FillsTheWholeFrame()
        {
            // JPEG output: the colour is near red, and the size is exact.
            using (Bitmap result = Decode(SyraRexMedia.ResizeAndCropImage(RedPicture(), 48, 80, false)))
            {
                Assert.Equal(new Size(48, 80), result.Size);
                Assert.Equal(ImageFormat.Jpeg.Guid, result.RawFormat.Guid);
                foreach (Point p in new[] { new Point(0, 0), new Point(47, 0), new Point(0, 79), new Point(47, 79), new Point(24, 40) })
                {
                    Assert.True(IsRed(result.GetPixel(p.X, p.Y)), p.ToString());
                }
            }
        }
    }
}

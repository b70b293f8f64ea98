using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace GallaRo
{
    /// <summary>
    /// Picture helpers for the LCD themes: fit a picture to the panel size and hand it to WPF.
    /// The resize methods use System.Drawing only; WPF is touched inside GetImageFromByteArray alone.
    /// </summary>
    public static class SyraRexMedia
    {
        /// <summary>
        /// The media-convert tool of the second program, started from beside this program.
        /// </summary>
        private const string ConvertToolFile = "ZENRILIN_Convert_Utility.exe";

        public static void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// The whole picture scaled to fit width x height, centred, with fill around it.
        /// png true gives PNG bytes, false JPEG bytes.
        /// </summary>
        public static byte[] ResizeImage(string file, int width, int height, bool png, Color fill)
        {
            using (Image source = Image.FromFile(file))
            {
                double scale = Math.Min((double)width / source.Width, (double)height / source.Height);
                return Draw(source, width, height, scale, fill, png);
            }
        }

        /// <summary>
        /// The picture scaled to cover width x height, centred, and the overhang cut off.
        /// png true gives PNG bytes, false JPEG bytes.
        /// </summary>
        public static byte[] ResizeAndCropImage(string file, int width, int height, bool png)
        {
            using (Image source = Image.FromFile(file))
            {
                double scale = Math.Max((double)width / source.Width, (double)height / source.Height);
                return Draw(source, width, height, scale, Color.Black, png);
            }
        }

        private static byte[] Draw(Image source, int width, int height, double scale, Color fill, bool png)
        {
            int w = Math.Max(1, (int)Math.Round(source.Width * scale));
            int h = Math.Max(1, (int)Math.Round(source.Height * scale));
            using (Bitmap target = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (Graphics g = Graphics.FromImage(target))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                g.Clear(fill);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // Tiling mirrors the edge pixels, so the border is not blended with the fill.
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                g.DrawImage(source, new Rectangle((width - w) / 2, (height - h) / 2, w, h), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);

                using (MemoryStream stream = new MemoryStream())
                {
                    target.Save(stream, png ? ImageFormat.Png : ImageFormat.Jpeg);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// A frozen bitmap read from encoded picture bytes, so any thread may show it.
        /// </summary>
        public static System.Windows.Media.ImageSource GetImageFromByteArray(byte[] bytes)
        {
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Starts the outside media-convert tool, which turns clips into what the panels play.
        /// </summary>
        public static void CallConvertTools()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConvertToolFile);
            if (!File.Exists(path))
            {
                Console.WriteLine("SyraRexMedia: convert tool not found: " + path);
                return;
            }
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
        }
    }
}

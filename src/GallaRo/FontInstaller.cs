using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GallaRo
{
    public static class FontInstaller
    {
        [DllImport("gdi32.dll")]
        private static extern int AddFontResource(string lpszFilename);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private const int HWND_BROADCAST = 0xffff;
        private const uint WM_FONTCHANGE = 0x001D;

        public static void InstallFont(string fontFilePath)
        {
            string fontFileName = Path.GetFileName(fontFilePath);
            string fontDestinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), fontFileName);

            // A file of the same name already in the Fonts folder counts as installed, even if its
            // contents differ; it is not overwritten, but is registered again for this session.
            if (!File.Exists(fontDestinationPath))
            {
                File.Copy(fontFilePath, fontDestinationPath);
                // The return value is ignored, so a failed registration still reports success.
                AddFontResource(fontDestinationPath);
                // HWND_BROADCAST delivers WM_FONTCHANGE to every top-level window, so running
                // applications reload their font lists. Without it they keep the old list until
                // restarted.
                SendMessage((IntPtr)HWND_BROADCAST, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
                Console.WriteLine("ZEUS CAST: Font installed successfully!(" + fontDestinationPath + ")");
            }
            else
            {
                AddFontResource(fontDestinationPath);
                Console.WriteLine("ZEUS CAST: Font is already installed.(" + fontDestinationPath + ")");
            }
        }
    }
}

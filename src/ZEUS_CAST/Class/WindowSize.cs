/*
 * Controls the main window and a separate logo window through user32 calls that match windows by
 * title. The constructor posts WM_QUIT to the logo window and then minimizes that window if it can
 * still be found. Only shows an existing window titled as the main app, minimizes the logo window,
 * and reports whether the main one was found. SetSize maps codes 1 to 4 to minimize, toggle
 * maximize, hide to tray with a balloon, and finish work then exit. Along the way it updates the
 * Main window's reopen and minimized-or-hidden flags.
 */
using System;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows;
using Window = System.Windows.Window;
using System.Runtime.CompilerServices;
namespace ZEUS_CAST.Class
{
    public class WindowSize
    {
        private Window window;
        private ZEUS_CAST.Page.Main startWindow;

        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool CloseWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        private string LogoAPP = "ZEUS Switch Utility";
        /// <summary>
        /// FindWindow matches the whole title, so this trailing space is part of the title it looks
        /// for.
        /// </summary>
        private string MainAPP = "ZEUS CAST ";

        public WindowSize(Window window)
        {
            this.window = window;
            startWindow = (ZEUS_CAST.Page.Main)(window);
            IntPtr hwND;
            // WM_QUIT posted to the window's queue asks its thread's message loop to end. The
            // second lookup then handles a window that is still present.
            int WM_QUIT = 0x0012;
            hwND = FindWindow(null, LogoAPP);
            if (hwND != IntPtr.Zero)
            {
                PostMessage(hwND, WM_QUIT, 0, 0);
            }
            hwND = FindWindow(null, LogoAPP);
            if (hwND != IntPtr.Zero)
            {
                // CloseWindow minimizes the window rather than destroying it.
                CloseWindow(hwND);
            }
        }

        /// <summary>
        /// Sets no fields, so window and startWindow stay null for instances built this way.
        /// </summary>
        public WindowSize(String window)
        {
            
        }

        public bool Only()
        {
            // The flag becomes true only when a window titled as the main app exists.
            bool flag = false;

            IntPtr mainHwnd;
            mainHwnd = FindWindow(null, MainAPP);
            if (mainHwnd != IntPtr.Zero)
            {
                ShowWindow(mainHwnd, 1);
                startWindow.isMinimizedOrHidden = false;
                flag = true;
            }

            IntPtr hwND;
            hwND = FindWindow(null, LogoAPP);
            if (hwND != IntPtr.Zero)
            {
                CloseWindow(hwND);
            }

            return flag;
        }

        public void SetSize(int i)
        {
            IntPtr hwND;
            hwND = FindWindow(null, window.Title);
            // The reopen flag is cleared for every code, including values outside 1 to 4.
            startWindow.isScreenReopened = false;
            switch (i)
            {
                case 1://MIN
                    if (hwND != IntPtr.Zero)
                    {
                        // 6 is SW_MINIMIZE.
                        ShowWindow(hwND, 6);
                        startWindow.isMinimizedOrHidden = true;
                    }
                    break;

                case 2://MAX
                    // Maximize toggles the WPF state directly, so it does not depend on the title
                    // lookup.
                    if (window.WindowState == WindowState.Maximized)
                        window.WindowState = WindowState.Normal;
                    else
                        window.WindowState = WindowState.Maximized;
                    break;

                case 3://ICON
                    if (window.Visibility == Visibility.Visible)
                    {
                        if (hwND != IntPtr.Zero)
                        {
                            // 0 is SW_HIDE, which removes the window from view and the taskbar
                            // while the tray icon stays available.
                            ShowWindow(hwND, 0);
                            startWindow.isMinimizedOrHidden = true;
                            if (startWindow.notifyIcon != null)
                            {
                                
                                string Title = (string)Application.Current.Resources["StrBalloonTipTitle"];
                                string message = (string)Application.Current.Resources["StrBalloonTipText"];
                                // The balloon uses localized resource strings and is shown for
                                // 1000 ms.
                                startWindow.notifyIcon.ShowBalloonTip(Title, message,1000);
                            }
                        }
                    }
                    break;

                case 4://EXIT
                    if (startWindow != null)
                    {
                        // Pending work is closed first, then the tray icon's Exit restarts the
                        // process and shuts this one down.
                        startWindow.CloseWork();
                        startWindow.notifyIcon.Exit();
                    }
                    break;
            }
        }

        public void ExitWindowSize()
        {

        }
    }

}

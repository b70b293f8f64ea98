/*
 * Runs a Windows Forms tray icon for the main WPF window. The constructor creates the icon, shows
 * a startup balloon and attaches an OPEN/EXIT context menu. A left click or OPEN clears the
 * window's reopen flag and restores the window through user32 calls that find it by its title. The
 * minimized case is tried first and the hidden case second. EXIT makes the window finish its work,
 * removes the icon and shuts the application down. Exit also asks for a restart before it shuts
 * down.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using Application = System.Windows.Application;
using MenuItem = System.Windows.Forms.MenuItem;
using Window = System.Windows.Window;
using GallaRo;

namespace ZEUS_CAST.Class
{
    public class NotifyIcon
    {
        private ZEUS_CAST.Page.Main startWindow;
        private System.Windows.Forms.NotifyIcon notifyIcon;

        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool CloseWindow(IntPtr hWnd);

        public NotifyIcon(Window window)
        {
            // The window must be a Main page, because any other Window type makes this cast throw
            // InvalidCastException.
            startWindow = (ZEUS_CAST.Page.Main)window;

            BuildNotifyIcon();
        }

        private void BuildNotifyIcon()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Text = startWindow.Title;
            System.IO.Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Img/zeus_cast_logo.ico")).Stream;
            // The icon is requested at 40x40 from the embedded .ico stream, and Icon chooses the
            // image in the file closest to that size.
            notifyIcon.Icon = new Icon(iconStream, 40, 40);
            notifyIcon.Visible = true;
            notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(MouseClick_NotifyIcon);

            string message = (string)Application.Current.Resources["StrBalloonBackground"];
            notifyIcon.BalloonTipTitle = "ZEUS CAST";
            notifyIcon.BalloonTipText = message;
            notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            notifyIcon.ShowBalloonTip(1000);

            var menuOpen = new MenuItem("OPEN");
            menuOpen.Click += new EventHandler(open_Click);
            // A "-" caption is drawn as a separator line in Windows Forms menus.
            var menuSep = new MenuItem("-");
            var menuExit = new MenuItem("EXIT");
            menuExit.Click += new EventHandler(exit_Click);
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(new MenuItem[] { menuOpen, menuSep, menuExit });
        }

        public void ShowBalloonTip(String title, String message, int duration = 3000) 
        {
            if (notifyIcon != null)
            {
                notifyIcon.BalloonTipTitle = title;
                notifyIcon.BalloonTipText = message;
                notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
                notifyIcon.ShowBalloonTip(duration);
            }
        }

        private void MouseClick_NotifyIcon(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The flag is cleared before the button check, so right clicks clear it too.
            startWindow.isScreenReopened = false;
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;

            // MinToNor returns true only when the window was minimized and its handle was found.
            // Otherwise the hidden-window path below runs.
            if (MinToNor() == true)
                return;

            HIDToNor();
        }

        private void open_Click(object sender, EventArgs e)
        {
            startWindow.isScreenReopened = false;
            if (MinToNor() == true)
                return;

            HIDToNor();
        }

        private void exit_Click(object sender, EventArgs e)
        {
            if (startWindow != null)
                startWindow.CloseWork();
            // Disposing the icon removes it from the tray at once instead of leaving it behind
            // after shutdown.
            notifyIcon.Dispose();
            Log.Info("ZEUS CAST: Menu: Exit");
            Console.WriteLine("ZEUS CAST: exit_Click: Shutdown");

            Application.Current.Shutdown();
        }

        private bool MinToNor()
        {

            // A window that is not minimized returns false straight away, so the caller falls back
            // to HIDToNor.
            bool ret = (startWindow.WindowState == System.Windows.WindowState.Minimized);

            if (ret == false)
                return ret;

            // The handle is found by exact window title, so the Main window's Title must not have
            // changed since it was shown.
            IntPtr hwND = FindWindow(null, startWindow.Title);

            if (hwND == IntPtr.Zero)
                return false;

            BringWindowToTop(hwND);
            // 1 is SW_SHOWNORMAL, which shows and restores the window to its normal size.
            ShowWindow(hwND, 1);
            startWindow.isMinimizedOrHidden = false;
            return ret;
        }

        /// <summary>
        /// Shows a window hidden to the tray; it returns false only when no window with the Main
        /// title exists.
        /// </summary>
        private bool HIDToNor()
        {
            IntPtr hwND = FindWindow(null, startWindow.Title);
            if (hwND == IntPtr.Zero)
                return false;
            BringWindowToTop(hwND);
            ShowWindow(hwND, 1);
            startWindow.isMinimizedOrHidden = false;

            return true;
        }

        public void Exit()
        {
            notifyIcon.Dispose();
            // Restart starts a new instance of the executable, and the WPF Shutdown below then
            // ends this one.
            System.Windows.Forms.Application.Restart();
            Log.Info("ZEUS CAST: Exit: Shutdown");
            Console.WriteLine("ZEUS CAST: Exit: Shutdown");
            Application.Current.Shutdown();
           
        }



    }
}

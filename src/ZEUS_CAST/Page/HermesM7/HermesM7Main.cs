using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZEUS_CAST.Page.HermesM7
{
    /// <summary>
    /// Mouse page shared by the wired side (B541) and the dongle (B542). It shows which side the
    /// page works with and its firmware, and the last key released while it is on screen.
    /// </summary>
    public class HermesM7Main : UserControl
    {
        private HIDB541 hid541;
        private HIDB542 hid542;
        /// <summary>
        /// 1 wired side present, 2 only the dongle, -1 none.
        /// </summary>
        private int apiMode = -1;
        private Key lastKey = Key.None;
        private TextBlock textState = new TextBlock() { Margin = new Thickness(20) };

        public HermesM7Main(Main main)
        {
            Content = textState;
            ShowState();
        }

        /// <summary>
        /// Takes the handles (null for an absent side). Mode 0 only takes them; 1, 2 and -1 also
        /// choose the side.
        /// </summary>
        public void API_Type(HIDB541 b541, HIDB542 b542, int mode)
        {
            hid541 = b541;
            hid542 = b542;
            if (mode == 0)
            {
                return;
            }
            apiMode = mode;
            ShowState();
        }

        /// <summary>
        /// Key releases from the main window; they count only while the page is on screen with a
        /// side present.
        /// </summary>
        public void Keyboard(KeyEventArgs e)
        {
            if (!IsVisible || apiMode == -1)
            {
                return;
            }
            lastKey = e.Key;
            ShowState();
        }

        private void ShowState()
        {
            string text = "No mouse connected";
            if (apiMode == 1 && hid541 != null)
            {
                text = "Wired, firmware " + hid541.FirmwareVer_H.ToString("X") + "." + hid541.FirmwareVer_L.ToString("X");
            }
            if (apiMode == 2 && hid542 != null)
            {
                text = "Dongle, firmware " + hid542.FirmwareVer_H.ToString("X") + "." + hid542.FirmwareVer_L.ToString("X");
            }
            if (lastKey != Key.None)
            {
                text += "\nKey: " + lastKey;
            }
            textState.Text = text;
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace ZEUS_CAST.Page.AeolusP2
{
    /// <summary>
    /// Fan page of the AEOLUS P2 hub. Each time it is shown it asks the hub for its firmware
    /// version, which also tells whether the hub answers.
    /// </summary>
    public class AeolusP2FanSpeed : UserControl
    {
        private HIDB534II hid;
        private TextBlock textState = new TextBlock() { Margin = new Thickness(20) };

        public AeolusP2FanSpeed(HIDB534II hid, Main main)
        {
            this.hid = hid;
            Content = textState;
            IsVisibleChanged += AeolusP2FanSpeed_IsVisibleChanged;
        }

        private void AeolusP2FanSpeed_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                return;
            }
            byte[] H30 = hid.USB_30H();
            // An empty answer means the hub could not be opened.
            if (H30.Length < 4)
            {
                textState.Text = "Not connected";
                return;
            }
            textState.Text = "Firmware " + H30[2] + "." + H30[3];
        }
    }
}

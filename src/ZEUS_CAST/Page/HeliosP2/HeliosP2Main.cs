using System.Windows;
using System.Windows.Controls;
using GASerialControl_HeliosP2;

namespace ZEUS_CAST.Page.HeliosP2
{
    /// <summary>
    /// Power supply page: it opens the link it is given and shows the port; ExitControl closes it.
    /// </summary>
    public class HeliosP2Main : UserControl
    {
        private HeliosSerial helios;
        private TextBlock textState = new TextBlock() { Margin = new Thickness(20) };

        public HeliosP2Main(HeliosSerial helios, Main main)
        {
            this.helios = helios;
            textState.Text = helios.Open() ? "Connected on " + helios.PortName : "Not connected";
            Content = textState;
        }

        public void ExitControl()
        {
            helios.Close();
        }
    }
}

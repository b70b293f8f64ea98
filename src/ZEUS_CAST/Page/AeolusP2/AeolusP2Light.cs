using System.Windows;
using System.Windows.Controls;

namespace ZEUS_CAST.Page.AeolusP2
{
    /// <summary>
    /// Lighting page of the AEOLUS P2 hub. Its button opens the tool over the page; the tool hands
    /// the quantity back through HookQuantity.
    /// </summary>
    public class AeolusP2Light : UserControl
    {
        public delegate void HookPage2Main(string pidpage, int me);
        public event HookPage2Main hookPage2Main;

        private HIDB534II hid;
        private TextBlock textQuantity = new TextBlock();

        public AeolusP2Light(HIDB534II hid)
        {
            this.hid = hid;
            Button buttonTool = new Button() { Content = "Quantity", HorizontalAlignment = HorizontalAlignment.Left };
            buttonTool.Click += ButtonTool_Click;
            StackPanel panel = new StackPanel() { Margin = new Thickness(20) };
            panel.Children.Add(textQuantity);
            panel.Children.Add(buttonTool);
            Content = panel;
        }

        private void ButtonTool_Click(object sender, RoutedEventArgs e)
        {
            ((Main)Application.Current.Properties["winmain"]).ToolPage(0);
        }

        /// <summary>
        /// Takes the quantity chosen in the tool and passes it on to the main window.
        /// </summary>
        public void HookQuantity(int quantity)
        {
            textQuantity.Text = "Quantity: " + quantity;
            hookPage2Main?.Invoke("B534", quantity);
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZEUS_CAST.Page.AeolusP2
{
    /// <summary>
    /// Overlay shown over the lighting page to choose a quantity. OK hands it back through hook
    /// and closes the overlay.
    /// </summary>
    public class AeolusP2Tool : UserControl
    {
        public delegate void HookQuantity(int quantity);
        public HookQuantity hook;

        /// <summary>
        /// The largest quantity offered.
        /// </summary>
        private const int MaxQuantity = 8;
        private ComboBox comboQuantity = new ComboBox() { Width = 80 };

        public AeolusP2Tool()
        {
            for (int i = 1; i <= MaxQuantity; i++)
            {
                comboQuantity.Items.Add(i);
            }
            comboQuantity.SelectedIndex = 0;
            Button buttonOk = new Button() { Content = "OK", Margin = new Thickness(10, 0, 0, 0) };
            buttonOk.Click += ButtonOk_Click;
            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            panel.Children.Add(comboQuantity);
            panel.Children.Add(buttonOk);
            // The overlay shades the page under it.
            Background = new SolidColorBrush(Color.FromArgb(0xCC, 0, 0, 0));
            Content = panel;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            hook((int)comboQuantity.SelectedItem);
            ((Main)Application.Current.Properties["winmain"]).ToolPage(1);
        }
    }
}

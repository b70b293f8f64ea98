/*
 * Declares a Control with two string dependency properties, the upload and download texts, for a
 * theme template to bind. The static constructor makes WPF use the default style keyed by
 * Home_Net.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZEUS_CAST.Themes
{
    /// <summary>
    /// Home card of the network: upload and download speed texts.
    /// </summary>
    public class Home_Net : Control
    {
        static Home_Net()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Home_Net), new FrameworkPropertyMetadata(typeof(Home_Net)));
        }

        /// <summary>
        /// Both texts default to "", so the card shows blank text rather than null before the first
        /// reading arrives.
        /// </summary>
        public static readonly DependencyProperty UpNetProperty =
            DependencyProperty.Register("UpNet", typeof(string), typeof(Home_Net), new PropertyMetadata(""));
        public static readonly DependencyProperty DownNetProperty =
            DependencyProperty.Register("DownNet", typeof(string), typeof(Home_Net), new PropertyMetadata(""));

        public string UpNet
        {
            get { return (string)GetValue(UpNetProperty); }
            set { SetValue(UpNetProperty, value); }
        }

        public string DownNet
        {
            get { return (string)GetValue(DownNetProperty); }
            set { SetValue(DownNetProperty, value); }
        }
    }
}

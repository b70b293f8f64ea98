using System.Windows;
using System.Windows.Controls;

namespace ZEUS_CAST.Themes
{
    /// <summary>
    /// Home row of one drive: its text and a 280-wide bar whose free part is PerDrive wide.
    /// </summary>
    public class Home_Drive : Control
    {
        static Home_Drive()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Home_Drive), new FrameworkPropertyMetadata(typeof(Home_Drive)));
        }

        public static readonly DependencyProperty NameDriveProperty =
            DependencyProperty.Register("NameDrive", typeof(string), typeof(Home_Drive), new PropertyMetadata(""));
        public static readonly DependencyProperty PerDriveProperty =
            DependencyProperty.Register("PerDrive", typeof(double), typeof(Home_Drive), new PropertyMetadata(280.0));

        public string NameDrive
        {
            get { return (string)GetValue(NameDriveProperty); }
            set { SetValue(NameDriveProperty, value); }
        }

        /// <summary>
        /// Width of the free part of the bar, 0 to 280.
        /// </summary>
        public double PerDrive
        {
            get { return (double)GetValue(PerDriveProperty); }
            set { SetValue(PerDriveProperty, value); }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZEUS_CAST.Themes
{
    /// <summary>
    /// Entry of the left menu. Tag 0 is a top entry (Home, Settings, device header), Tag 10 a
    /// device sub-entry; Note holds "HOME", "SETTINGS" or the device PID, User the sub-page key.
    /// </summary>
    public class RadioButtonMenuIcon : RadioButton
    {
        static RadioButtonMenuIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonMenuIcon), new FrameworkPropertyMetadata(typeof(RadioButtonMenuIcon)));
        }

        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(string), typeof(RadioButtonMenuIcon), new PropertyMetadata(""));
        public static readonly DependencyProperty UserProperty =
            DependencyProperty.Register("User", typeof(string), typeof(RadioButtonMenuIcon), new PropertyMetadata(""));
        public static readonly DependencyProperty SVGDataProperty =
            DependencyProperty.Register("SVGData", typeof(Geometry), typeof(RadioButtonMenuIcon), new PropertyMetadata(null));
        public static readonly DependencyProperty ChildVisibilityProperty =
            DependencyProperty.Register("ChildVisibility", typeof(Visibility), typeof(RadioButtonMenuIcon), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty LineVisibilityProperty =
            DependencyProperty.Register("LineVisibility", typeof(Visibility), typeof(RadioButtonMenuIcon), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// "" until set, because Main compares it before any entry is chosen.
        /// </summary>
        public string Note
        {
            get { return (string)GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }

        public string User
        {
            get { return (string)GetValue(UserProperty); }
            set { SetValue(UserProperty, value); }
        }

        /// <summary>
        /// Icon of the entry.
        /// </summary>
        public Geometry SVGData
        {
            get { return (Geometry)GetValue(SVGDataProperty); }
            set { SetValue(SVGDataProperty, value); }
        }

        /// <summary>
        /// Visible on sub-entries: shows the indent.
        /// </summary>
        public Visibility ChildVisibility
        {
            get { return (Visibility)GetValue(ChildVisibilityProperty); }
            set { SetValue(ChildVisibilityProperty, value); }
        }

        /// <summary>
        /// The mark beside a checked top entry; sub-entries hide it.
        /// </summary>
        public Visibility LineVisibility
        {
            get { return (Visibility)GetValue(LineVisibilityProperty); }
            set { SetValue(LineVisibilityProperty, value); }
        }
    }
}

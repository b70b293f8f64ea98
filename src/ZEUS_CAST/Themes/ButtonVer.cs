/*
 * Declares a Button whose four dependency properties hold a version row's values for its theme
 * template to bind. The static constructor makes WPF look up the default style keyed by ButtonVer.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZEUS_CAST.Themes
{
    /// <summary>
    /// One row of the version page: product name, installed version, and either the "latest"
    /// badge (LatVis) or the "update" mark (UpVis). Tag holds the download link.
    /// </summary>
    public class ButtonVer : Button
    {
        /// <summary>
        /// Without this override the row takes Button's default style, which shows none of the four
        /// values.
        /// </summary>
        static ButtonVer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonVer), new FrameworkPropertyMetadata(typeof(ButtonVer)));
        }

        public static readonly DependencyProperty TnameProperty =
            DependencyProperty.Register("Tname", typeof(string), typeof(ButtonVer), new PropertyMetadata(""));
        public static readonly DependencyProperty VernoProperty =
            DependencyProperty.Register("Verno", typeof(string), typeof(ButtonVer), new PropertyMetadata(""));
        /// <summary>
        /// Both marks start Hidden, which keeps their space in the layout, so a row shows neither
        /// until one is set.
        /// </summary>
        public static readonly DependencyProperty LatVisProperty =
            DependencyProperty.Register("LatVis", typeof(Visibility), typeof(ButtonVer), new PropertyMetadata(Visibility.Hidden));
        public static readonly DependencyProperty UpVisProperty =
            DependencyProperty.Register("UpVis", typeof(Visibility), typeof(ButtonVer), new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Bindings and styles set the value through TnameProperty, not through this setter.
        /// </summary>
        public string Tname
        {
            get { return (string)GetValue(TnameProperty); }
            set { SetValue(TnameProperty, value); }
        }

        public string Verno
        {
            get { return (string)GetValue(VernoProperty); }
            set { SetValue(VernoProperty, value); }
        }

        public Visibility LatVis
        {
            get { return (Visibility)GetValue(LatVisProperty); }
            set { SetValue(LatVisProperty, value); }
        }

        /// <summary>
        /// Nothing here keeps the two marks exclusive; a caller that shows one must hide the other
        /// itself.
        /// </summary>
        public Visibility UpVis
        {
            get { return (Visibility)GetValue(UpVisProperty); }
            set { SetValue(UpVisProperty, value); }
        }
    }
}

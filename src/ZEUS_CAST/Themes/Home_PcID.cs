/*
 * Declares a Control whose five dependency properties hold one processor's readings and bar
 * colours for a theme template to bind. The static constructor makes WPF use the default style
 * keyed by Home_PcID. The properties only store values; the caller formats the texts and picks the
 * colours.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZEUS_CAST.Themes
{
    /// <summary>
    /// Home card of one processor: load, temperature and name, over a bar drawn from ColorF to
    /// ColorE (the hot colours when the reading is high).
    /// </summary>
    public class Home_PcID : Control
    {
        static Home_PcID()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Home_PcID), new FrameworkPropertyMetadata(typeof(Home_PcID)));
        }

        /// <summary>
        /// The three texts are stored already formatted, with "" as their default; nothing here
        /// parses or converts them.
        /// </summary>
        public static readonly DependencyProperty PerIdProperty =
            DependencyProperty.Register("PerId", typeof(string), typeof(Home_PcID), new PropertyMetadata(""));
        public static readonly DependencyProperty TemIdProperty =
            DependencyProperty.Register("TemId", typeof(string), typeof(Home_PcID), new PropertyMetadata(""));
        public static readonly DependencyProperty NameIdProperty =
            DependencyProperty.Register("NameId", typeof(string), typeof(Home_PcID), new PropertyMetadata(""));
        /// <summary>
        /// Both colours default to Transparent, so the bar draws nothing until a caller sets them.
        /// </summary>
        public static readonly DependencyProperty ColorFProperty =
            DependencyProperty.Register("ColorF", typeof(Color), typeof(Home_PcID), new PropertyMetadata(Colors.Transparent));
        public static readonly DependencyProperty ColorEProperty =
            DependencyProperty.Register("ColorE", typeof(Color), typeof(Home_PcID), new PropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Load text, e.g. "12.3%".
        /// </summary>
        public string PerId
        {
            // Setting a value equal to the current one raises no property change, so the template
            // updates only when a reading differs.
            get { return (string)GetValue(PerIdProperty); }
            set { SetValue(PerIdProperty, value); }
        }

        /// <summary>
        /// Temperature text, e.g. "45.0°C".
        /// </summary>
        public string TemId
        {
            get { return (string)GetValue(TemIdProperty); }
            set { SetValue(TemIdProperty, value); }
        }

        /// <summary>
        /// Device name.
        /// </summary>
        public string NameId
        {
            get { return (string)GetValue(NameIdProperty); }
            set { SetValue(NameIdProperty, value); }
        }

        public Color ColorF
        {
            get { return (Color)GetValue(ColorFProperty); }
            set { SetValue(ColorFProperty, value); }
        }

        /// <summary>
        /// ColorF and ColorE are Color rather than Brush, so the template must build the bar's
        /// brush from these two stops itself.
        /// </summary>
        public Color ColorE
        {
            get { return (Color)GetValue(ColorEProperty); }
            set { SetValue(ColorEProperty, value); }
        }
    }
}

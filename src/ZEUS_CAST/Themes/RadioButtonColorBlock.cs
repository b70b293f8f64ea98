using System.Windows;
using System.Windows.Controls;

namespace ZEUS_CAST.Themes
{
    /// <summary>
    /// A colour swatch to choose: it is drawn in its Background, which is the colour it stands for.
    /// </summary>
    public class RadioButtonColorBlock : RadioButton
    {
        static RadioButtonColorBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonColorBlock), new FrameworkPropertyMetadata(typeof(RadioButtonColorBlock)));
        }
    }
}

/*
 * Declares one shared WPF routed command for toggling strikethrough, held in a static field so
 * every binding refers to the same instance.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    public static class CustomCommands
    {
        /// <summary>
        /// Built without input gestures, so the command brings no keyboard shortcut of its own.
        /// </summary>
        public static readonly RoutedUICommand ToggleStrikethrough = new RoutedUICommand(
            "Toggle Strikethrough",
            "ToggleStrikethrough",
            typeof(CustomCommands)
        );
    }
}

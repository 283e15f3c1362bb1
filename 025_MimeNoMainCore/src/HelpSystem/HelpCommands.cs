/*
 * Exposes one shared routed UI command for requesting help.
 */
using System.Windows.Input;

namespace MimeNo.MainCore.HelpSystem
{
    public static class HelpCommands
    {
        public static RoutedUICommand ShowHelpCommand { get; } = new RoutedUICommand();
    }
}

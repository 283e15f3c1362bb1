// Stand-in for MahApps.Metro: the shell's window base, a plain WPF Window without the Metro chrome.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}

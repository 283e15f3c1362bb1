// Stand-in for MahApps.Metro: the XML namespace that Shell.xaml uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

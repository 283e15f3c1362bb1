// Stand-in for Blend Interactivity (System.Windows.Interactivity): the XML namespace that the XAML files use.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

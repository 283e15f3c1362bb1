using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //where theme specific resource dictionaries are located
    //(used if a resource is not found in the page,
    // or application resource dictionaries)
    ResourceDictionaryLocation.SourceAssembly //where the generic resource dictionary is located
    //(used if a resource is not found in the page,
    // app, or any theme specific resource dictionaries)
)]
[assembly: XmlnsDefinition("http://xaml.example/Button", "MimeNo.MainCore.Controls")]
[assembly: XmlnsDefinition("http://xaml.example/Converts", "MimeNo.MainCore.Converts")]
[assembly: XmlnsDefinition("http://xaml.example/Image", "MimeNo.MainCore.Controls")]

// Stands in for the Extended WPF Toolkit's XAML namespace mapping: the toolkit's xmlns URI names
// the Xceed.Wpf.Toolkit namespace of this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

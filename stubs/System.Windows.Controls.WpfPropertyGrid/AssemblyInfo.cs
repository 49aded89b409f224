// Stands in for the WPF property grid library's XAML namespace mapping: editor templates name the
// library's xmlns URI for PropertyEditorCommands.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.denisvuyka.wordpress.com/wpfpropertygrid", "System.Windows.Controls.WpfPropertyGrid")]

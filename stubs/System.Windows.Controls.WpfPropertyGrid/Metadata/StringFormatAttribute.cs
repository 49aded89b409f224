// Stands in for the WPF property grid library's StringFormat attribute (namespace
// System.Windows.Controls.WpfPropertyGrid.Metadata): the format a property's value is shown in.
namespace System.Windows.Controls.WpfPropertyGrid.Metadata
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class StringFormatAttribute : Attribute
    {
        public StringFormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; private set; }
    }
}

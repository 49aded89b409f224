/*
 * Supplies a property grid editor for properties whose values are nested VALRENOObject instances.
 * The constructor parses an inline XAML template that shows the value as read-only text beside a
 * "..." button bound to the grid's ShowDialogEditor command. ShowDialog then gathers the selected
 * components and opens a modal WPGEditor on each component's nested object. When the user
 * confirms, it writes each value back through SetPropertyValue. Errors are logged and swallowed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Logger;

namespace VO3.Windows.PropertyEditor.Templates
{
    /// <summary>
    /// Defines a property editor that opens a nested object in a dialog editor.
    /// </summary>
    public class WPGTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        private PropertyEditorAttribute _attribute;

        public WPGTemplate(PropertyEditorAttribute attribute)
        {
            BindingErrorTraceListener.SetTrace();
            //Label 
            String xaml =
            @"
            <DataTemplate
                xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                xmlns:pg='http://schemas.denisvuyka.wordpress.com/wpfpropertygrid'
                xmlns:c='clr-namespace:VO3.Converters;assembly=VO'>
                <DataTemplate.Resources>
                    <c:LabelStringConvertor x:Key='labelStringConvertor' />
                </DataTemplate.Resources>
                <Grid>
                <Grid.ColumnDefinitions>
                    <ColumnDefinition Width='1*'/>
                    <ColumnDefinition Width='Auto'/>
                </Grid.ColumnDefinitions>
                <TextBox Grid.Column='0'
                            Name='_textBox'
                            Text='{Binding Value, Converter={StaticResource labelStringConvertor}}' 
                            IsReadOnly='True'
                            ToolTip='{Binding ParentProperty.ToolTip}'/>
                <Button Grid.Column='1' Margin='2,0,0,0' Content='...' Width='20'
                        Command='pg:PropertyEditorCommands.ShowDialogEditor'
                        CommandParameter='{Binding}'/>
                </Grid>
            </DataTemplate>";

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
            {
                // XamlReader.Load resolves the converter through the assembly named in the xmlns,
                // so the VO assembly must contain VO3.Converters.LabelStringConvertor.
                InlineTemplate = (DataTemplate)(XamlReader.Load(stream) as DataTemplate);
            }

            _attribute = attribute;
        }

        /// <summary>
        /// Run by the grid for the ShowDialogEditor command; if the editor is cancelled or closed,
        /// its result is false and nothing is written back.
        /// </summary>
        public override void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            try
            {
                //Get the propertyName, source and value
                string propertyName = ((GridEntry)propertyValue.ParentProperty).Name;

                // A multi-selection arrives as an array of components; a single selection is
                // wrapped so both cases run the same loop. Elements that are not VALRENOObject
                // become null.
                var collection = propertyValue.ParentProperty.Component is Array ? (propertyValue.ParentProperty.Component as VALRENOObject[]) : new[] { propertyValue.ParentProperty.Component as VALRENOObject };

                // Only the first component is checked; if its property value is not a
                // VALRENOObject, null included, no editor opens.
                if (collection[0].GetPropertyValue(propertyName) is VALRENOObject)
                {
                    //Open the editor
                    
                    if (new WPGEditor(collection.Select(item => item.GetPropertyValue(propertyName) as VALRENOObject).ToArray())
                        {
                            // The title follows the display name, for example "Outflow Editor" for
                            // a property shown as Outflow, and the main window owns the dialog.
                            Title = propertyValue.ParentProperty.DisplayName + " Editor",
                            Owner = Application.Current.MainWindow
                        }.ShowDialog().Value)
                    {
                        // The editor was given the nested objects themselves, so each property is
                        // set again to the value it already holds, which routes the change through
                        // SetPropertyValue.
                        foreach (var item in collection)
                        {
                            item.SetPropertyValue(propertyName, item.GetPropertyValue(propertyName));
                        }    
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
    }
}

/*
 * Provides a property-grid editor shown as a disabled, read-only text box beside a "..." button,
 * parsed from a XAML string at construction. ShowDialog picks a modal editor window from the
 * attribute's runtime type and the property's type. A collection editor attribute leads to a
 * DataTableEditor for DataTable properties or a CollectionEditor otherwise; a cross-section editor
 * attribute leads to a CrossSectionEditor. Any other attribute opens nothing.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Input;
using System.Windows.Markup;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.Windows.PropertyEditor;
using System.Windows.Data;
using VO3.Properties;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.PropertyEditor.Templates
{
    public class GenericTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        /// <summary>
        /// Its runtime type chooses the window, and a collection editor attribute is also handed to
        /// the CollectionEditor.
        /// </summary>
        PropertyEditorAttribute _attribute;
        public GenericTemplate(PropertyEditorAttribute attribute)
        {
            BindingErrorTraceListener.SetTrace();
            // The text box is disabled as well as read-only, so the value changes only through the
            // button's editor window.
            string xaml =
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
                            IsEnabled='False'
                            ToolTip ='{Binding ParentProperty.ToolTip}'/>
                <Button Grid.Column='1' Margin='2,0,0,0' Content='...' Width='20'
                        Command='pg:PropertyEditorCommands.ShowDialogEditor'
                        CommandParameter='{Binding}'/>
                </Grid>
            </DataTemplate>";
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                this.InlineTemplate =
                  XamlReader.Load(stream) as DataTemplate;
            _attribute = attribute;
        }

        /// <summary>
        /// Example: two Glyphs selected whose DataTable property Rates is edited under a collection
        /// editor attribute opens a DataTableEditor for both Glyphs titled "Rates Editor".
        /// </summary>
        public override void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            VALRENOObject[] comps = null;
            string fieldName;
            Window collectionWindow = null;

            try
            {
                // The grid entry's Name is the member name the editor windows work on.
                fieldName = (propertyValue.ParentProperty as GridEntry).Name;
                // An array component is cast to VALRENOObject[], which yields null for any other
                // element type; a single component becomes a one-element array.
                comps = (propertyValue.ParentProperty.Component is Array)
                                ? propertyValue.ParentProperty.Component as VALRENOObject[]
                                : new VALRENOObject[] { (propertyValue.ParentProperty.Component as VALRENOObject) };

                if (_attribute is CollectionEditorAttribute)
                {
                    if (propertyValue.ParentProperty.PropertyType == typeof(DataTable))
                    {
                        // Only the Glyph elements are passed, and the title is the field name plus
                        // " Editor".
                        collectionWindow = new DataTableEditor(comps.OfType<Glyph>().ToArray(), fieldName, ((GridEntry)propertyValue.ParentProperty).Name + " Editor");
                    }
                    else
                        collectionWindow = new CollectionEditor(comps, fieldName, _attribute as CollectionEditorAttribute);
                }   
                else if (_attribute is CrossSectionEditorAttribute)
                {
                        if (_attribute is CrossSectionEditorAttribute)
                        {
                            // Only the first selected object is edited; if it is not a
                            // RouteChannel the editor receives null.
                            collectionWindow = new CrossSectionEditor(comps[0] as RouteChannel);
                        }  
                }

                // The window is modal and owned by the main window; ShowDialog blocks until it
                // closes.
                if (collectionWindow != null)
                {
                    collectionWindow.Owner = Application.Current.MainWindow;
                    collectionWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {

                // Exceptions, including those thrown while constructing an editor window, are
                // logged at debug level and dropped.
                Logger.Log.Debug(ex);
            }
        }
    }

}

/*
 * Provides a property-grid editor that shows a path value as read-only text beside a "..." button.
 * The template is parsed from a XAML string at construction, and the button raises the grid's
 * ShowDialogEditor command with the row as its parameter. ShowDialog opens a Windows Forms
 * open-file dialog and, on OK, writes the chosen file name into the edited property of every
 * selected object by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using VO3.BusinessObjects;

using VALRENO;
using VO3.Windows.PropertyEditor;
using System.Windows;
using VO3.BusinessObjects.CustomEditors;
using System.Windows.Controls.WpfPropertyGrid;
using ThirdParty.Logger;
using VALRENO.Common;
using System.Windows.Forms;

namespace VO3.Windows.PropertyEditor.Templates
{
    public class FilePathTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        /// <summary>
        /// Only its Filter is read, as the file-type filter of the dialog.
        /// </summary>
        FilePathEditAttribute _attribute;
        public FilePathTemplate(FilePathEditAttribute attribute)
        {
            BindingErrorTraceListener.SetTrace();
            // The text box is read-only, so the path changes only through the dialog; its text
            // passes through a converter from the VO assembly.
            string xaml =
               @"
               <DataTemplate
                    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pg='http://schemas.denisvuyka.wordpress.com/wpfpropertygrid'
                    xmlns:c='clr-namespace:VO3.Converters;assembly=VO'
                    >
                    <DataTemplate.Resources>
                        <c:LabelStringConvertor x:Key='labelStringConvertor' />
                    </DataTemplate.Resources>

                  <Grid>
                    <Grid.ColumnDefinitions>
                      <ColumnDefinition Width='1*'/>
                      <ColumnDefinition Width='Auto'/>
                    </Grid.ColumnDefinitions>
                    <TextBox Grid.Column='0' 
                             Text='{Binding Value, Converter={StaticResource labelStringConvertor}}' 
                             IsReadOnly='True'
                             ToolTip='{Binding ParentProperty.ToolTip}'/>

                    <Button Grid.Column='1' Margin='2,0,0,0' Content='...' Width='20' 
                          Command='pg:PropertyEditorCommands.ShowDialogEditor'
                          CommandParameter='{Binding}'/>
                  </Grid>
                </DataTemplate>";
            // XamlReader.Load parses the UTF-8 bytes; if the markup were not a DataTemplate the
            // as-cast would leave InlineTemplate null.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                this.InlineTemplate =
                  XamlReader.Load(stream) as DataTemplate;

            _attribute = attribute;
        }

        

        /// <summary>
        /// The current value, when not empty, pre-fills the dialog's file name. Example: with three
        /// objects selected and run.dat chosen, each of the three gets run.dat written into the
        /// property named by the grid entry.
        /// </summary>
        public override void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileWindow = new System.Windows.Forms.OpenFileDialog();

                // A single object is wrapped in a one-element array; if it is not a VALRENOObject
                // the element is null and the loop skips it.
                var collection = (propertyValue.ParentProperty.Component is IEnumerable)
                                    ? propertyValue.ParentProperty.Component as IEnumerable
                                    : new VALRENOObject[] { (propertyValue.ParentProperty.Component as VALRENOObject) };


                openFileWindow.Filter = _attribute.Filter;
                if (!string.IsNullOrEmpty(propertyValue.StringValue))
                    openFileWindow.FileName = propertyValue.StringValue;

                // Nothing is written unless the user confirms with OK.
                if (openFileWindow.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    foreach (VALRENOObject item in collection.OfType<VALRENOObject>())
                    {
                        if (item != null)
                            item.GetType().GetProperty((propertyValue.ParentProperty as GridEntry).Name).SetValue(item, openFileWindow.FileName, null);
                    }
            }
            catch (Exception ex)
            {
                // A missing property or failed set is logged here; objects already updated before
                // the failure keep the new path.
                Logger.Log.Debug(ex);
            }

        }
    }

}

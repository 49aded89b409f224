/*
 * Provides a property-grid editor that shows the value as read-only text beside a "..." button,
 * parsed from a XAML string at construction. ShowDialog opens a modal ReachEditor for the first
 * selected object when it is a Reach; for any other object the button does nothing.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.IO;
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
using VO3.Windows.PropertyEditor;
using System.Windows.Data;
using VO3.Properties;
using VO3.BusinessObjects.Qualhymo.Commands;

namespace VO3.Windows.PropertyEditor.Templates
{
    public class QualhymoReachSourceTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        PropertyEditorAttribute _attribute;
        public QualhymoReachSourceTemplate(PropertyEditorAttribute attribute)
        {
            BindingErrorTraceListener.SetTrace();
            // The text box shows Value through a converter and cannot be typed into; the button
            // raises the grid's ShowDialogEditor command with the row as parameter.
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
                            ToolTip='{Binding ParentProperty.ToolTip}'/>
                <Button Grid.Column='1' Margin='2,0,0,0' Content='...' Width='20'
                        Command='pg:PropertyEditorCommands.ShowDialogEditor'
                        CommandParameter='{Binding}'/>
                </Grid>
            </DataTemplate>";
            // XamlReader.Load parses the UTF-8 bytes, and the stream is disposed once loading
            // finishes.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                this.InlineTemplate =
                  XamlReader.Load(stream) as DataTemplate;
            _attribute = attribute;
        }

        /// <summary>
        /// Example: with three Reaches selected, only the first one is opened in the editor.
        /// </summary>
        public override void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            VALRENOObject[] comps = null;
            string fieldName;
            Window collectionWindow = null;

            try
            {
                fieldName = (propertyValue.ParentProperty as GridEntry).Name;
                // An array component is cast to VALRENOObject[]; a single component becomes a
                // one-element array.
                comps = (propertyValue.ParentProperty.Component is Array)
                                ? propertyValue.ParentProperty.Component as VALRENOObject[]
                                : new VALRENOObject[] { (propertyValue.ParentProperty.Component as VALRENOObject) };
                // Only comps[0] is checked and edited.
                if (comps[0] is Reach)
                {
                    collectionWindow = new ReachEditor(comps[0] as Reach);
                }
           
                // The window stays null for non-Reach objects, so nothing is shown.
                if (collectionWindow != null)
                {
                    collectionWindow.Owner = Application.Current.MainWindow;
                    collectionWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {

                // Exceptions, including one from an empty array, are logged and dropped.
                Logger.Log.Debug(ex);
            }
        }
    }

}

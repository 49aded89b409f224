/*
 * Provides a property-grid editor whose inline template shows the usual validating text box next
 * to two read-only check boxes. Each check box reflects a boolean property named by the
 * CheckBoxEditorAttribute. The constructor builds the template as XAML text from the attribute's
 * names and captions and parses it with XamlReader. Clicks on the check boxes go to the
 * ShowDialogEditor command, which reaches ShowDialog. ShowDialog toggles the first named boolean
 * property on the edited object, or on every object of a multi-selection.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls.WpfPropertyGrid;

using ThirdParty.Logger;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.Windows.PropertyEditor.Templates
{
    public class CheckBoxTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        /// <summary>
        /// Kept for ShowDialog, which reads IsCheckedPropertyName from it.
        /// </summary>
        private CheckBoxEditorAttribute _attribute;
        public CheckBoxTemplate(CheckBoxEditorAttribute attribute)
        {
            try
            {
                VALRENO.Common.BindingErrorTraceListener.SetTrace();
                _attribute = attribute;
                // Doubled braces become literal braces for the XAML markup extensions. The
                // placeholders {0} and {2} fill the converter parameters with the property names,
                // and {1} and {3} fill the check box captions.
                string xml = string.Format(
                @"
               <DataTemplate
                    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pg='http://schemas.denisvuyka.wordpress.com/wpfpropertygrid'
                    xmlns:wpfPG='clr-namespace:System.Windows.Controls.WpfPropertyGrid'
                    xmlns:c='clr-namespace:VO3.Windows.PropertyEditor.Converters;assembly=VO'>
                    <DataTemplate.Resources>
                        <ResourceDictionary>
                            <ResourceDictionary.MergedDictionaries>
                                <ResourceDictionary Source='pack://application:,,,/System.Windows.Controls.WpfPropertyGrid;component/Themes/EditorResources.xaml'/>
                            </ResourceDictionary.MergedDictionaries>
                            <c:GenericCheckBoxIsCheckedConverter x:Key='genericCheckBoxIsCheckedConverter' />
                        </ResourceDictionary>
                    </DataTemplate.Resources>
                  <Grid>
                    <Grid.ColumnDefinitions>
                      <ColumnDefinition Width='1*'/>
                      <ColumnDefinition Width='Auto'/>
                      <ColumnDefinition Width='Auto'/>
                    </Grid.ColumnDefinitions>
                   
                    <ContentControl Grid.Column='0'
                            Content='{{Binding}}' ContentTemplate='{{StaticResource ValidationTextBoxKey}}' />

                    <CheckBox Grid.Column='1' Margin='2,0,0,0'
                            Content='{1}'
                            ToolTip='If the CN is CN*'
                            IsEnabled='False'
                            IsChecked='{{Binding Path=ParentProperty.Component, Converter={{StaticResource genericCheckBoxIsCheckedConverter}}, ConverterParameter={0}, Mode=OneWay}}'
                            Command='pg:PropertyEditorCommands.ShowDialogEditor'
                            CommandParameter='{{Binding}}'/>

                    <CheckBox Grid.Column='2' Margin='2,0,0,0'
                            Content='{3}'
                            ToolTip='If the CN is CNIII'
                            IsEnabled='False'
                            IsChecked='{{Binding Path=ParentProperty.Component, Converter={{StaticResource genericCheckBoxIsCheckedConverter}}, ConverterParameter={2}, Mode=OneWay}}'
                            Command='pg:PropertyEditorCommands.ShowDialogEditor'
                            CommandParameter='{{Binding}}'/>
                  </Grid>
                </DataTemplate>"
              , _attribute.IsCheckedPropertyName,
               _attribute.CheckBoxText,
               _attribute.IsCheckedPropertyName2,
               _attribute.CheckBoxText2);

                // The XAML is parsed from UTF-8 bytes; if anything in the constructor throws, the
                // exception is logged and InlineTemplate is not assigned here.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                {
                    this.InlineTemplate = XamlReader.Load(ms) as DataTemplate;
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }

        }

        public override void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            try
            {
                //get VALRENOObject[] values
                var pg = propertyValue.ParentProperty as GridEntry;
                string propertyName = pg.Name;
                // A multi-selection arrives as an array component, and a single component is
                // wrapped so the loop below handles both alike.
                VALRENO.VALRENOObject[] objects = (propertyValue.ParentProperty.Component is Array) ? propertyValue.ParentProperty.Component as VALRENO.VALRENOObject[] : new VALRENO.VALRENOObject[] { propertyValue.ParentProperty.Component as VALRENO.VALRENOObject };

                // Only the first property name is used here. The new state is the negation of the
                // first object's value, and every object gets it, so a mixed selection ends up
                // uniform: first true and others false gives all false.
                bool isChecked = !Convert.ToBoolean(objects[0].GetPropertyValue(_attribute.IsCheckedPropertyName));

                for (int i = 0; i < objects.Length; i++)
                {
                    objects[i].SetPropertyValue(_attribute.IsCheckedPropertyName, isChecked);
                }
            }
            catch (Exception exc)
            {
                // Any exception is logged, and objects updated before it keep their new value.
                Logger.Log.Debug(exc);
            }

        }
    }
}

/*
 * Provides a property-grid editor that shows the value as read-only text beside a "..." button,
 * parsed from a XAML string at construction. ShowDialog opens a modal WaterQualityEditor for the
 * LandUseGroup property of a HydroGraph or RouteWetland object, but only while the active project
 * holds at least one water quality entry. In every other case it shows an error message box built
 * from resource strings and returns without editing.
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
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.Windows.PropertyEditor;
using System.Windows.Data;
using VO3.Properties;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.PropertyEditor.Templates
{
    public class OtthymoWaterQualityTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        /// <summary>
        /// Passed to the WaterQualityEditor through an as-cast to
        /// OtthymoWaterQualityEditorAttribute, so any other attribute type arrives as null.
        /// </summary>
        PropertyEditorAttribute _attribute;
        public OtthymoWaterQualityTemplate(PropertyEditorAttribute attribute)
        {
            BindingErrorTraceListener.SetTrace();
            _attribute = attribute;
            string xaml =
             @"
             <DataTemplate
                  xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pg='http://schemas.denisvuyka.wordpress.com/wpfpropertygrid'
                    xmlns:tpc='clr-namespace:ThirdParty.Controls;assembly=ThirdParty.Controls'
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
            // The parsed DataTemplate becomes the row's inline template; a non-template result
            // would leave it null.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                this.InlineTemplate =
                  XamlReader.Load(stream) as DataTemplate;

            _attribute = attribute;
        }

        /// <summary>
        /// The whole method sits inside the try, so failures while building the array or the window
        /// are logged and no window opens.
        /// </summary>
        public override void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            try
            {
                VALRENOObject[] comps = null;
                string fieldName;
                Window collectionWindow = null;

                fieldName = (propertyValue.ParentProperty as GridEntry).Name;
                // An array component is cast to VALRENOObject[]; a single component becomes a
                // one-element array.
                comps = (propertyValue.ParentProperty.Component is Array)
                                ? propertyValue.ParentProperty.Component as VALRENOObject[]
                                : new VALRENOObject[] { (propertyValue.ParentProperty.Component as VALRENOObject) };

                // All three conditions must hold; only the first object's type is checked, yet the
                // whole array goes to the editor. Example: a RouteWetland's LandUseGroup with
                // WaterQualitys empty gives Count() 0, so the error message appears.
                if ((comps[0] is HydroGraph || comps[0] is RouteWetland) && fieldName == "LandUseGroup" && Project.ActiveProject.WaterQualitys.Count() > 0)
                {
                    collectionWindow = new WaterQualityEditor(comps, fieldName, _attribute as OtthymoWaterQualityEditorAttribute);
                }
                else
                {
                    // The same message appears for a wrong object type or field name as for an
                    // empty water quality list.
                    System.Windows.MessageBox.Show(Resources.VO3_WATERQUALITY_E_ADDING, Resources.VO3_WATERQUALITY_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Reached only after the editor was created, since the other branch returns.
                if (collectionWindow != null)
                {
                    collectionWindow.Owner = Application.Current.MainWindow;
                    collectionWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {

                // Exceptions are logged at debug level and not shown to the user.
                Logger.Log.Debug(ex);
            }
        }
    }

}

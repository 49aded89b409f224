/*
 * Provides a property-grid editor with a switch button and two labelled text boxes for the
 * component's MajorFlow and MinorFlow. Labels, tooltips and flows bind straight to
 * ParentProperty.Component rather than to the row's Value. The switch button raises the grid's
 * SwitchMajorMinorFlow command, handled by the override here, which toggles MajorFirst on each
 * selected Glyph and notifies that Glyph's connectors so their colouring is re-read.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using VO3.BusinessObjects;

using VO3.Windows.PropertyEditor;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.Windows.PropertyEditor.Templates
{
    public class SwitchFlowTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor
    {
        PropertyEditorAttribute _attribute;
        public SwitchFlowTemplate(PropertyEditorAttribute attribute)
        {
            BindingErrorTraceListener.SetTrace();
            _attribute = attribute;

            // UpdateSourceTrigger=PropertyChanged writes each keystroke into MajorFlow or
            // MinorFlow at once rather than on focus loss. The bindings reach component members by
            // name, so a missing member gives a binding error rather than an exception.
            string xaml =
               @"
                <DataTemplate
                    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pg='http://schemas.denisvuyka.wordpress.com/wpfpropertygrid'
                    xmlns:tpc='clr-namespace:ThirdParty.Controls;assembly=ThirdParty.Controls'>
                    <Grid>
                        <Grid.RowDefinitions>
                            <RowDefinition />
                            <RowDefinition />
                        </Grid.RowDefinitions>
                        <Grid.ColumnDefinitions>
                            <ColumnDefinition Width='auto' />
                            <ColumnDefinition Width='auto' />
                            <ColumnDefinition />
                        </Grid.ColumnDefinitions>
                        <Button Grid.Column='0' Grid.RowSpan='2'
                                Name='_switch'
                                ToolTip='{Binding ParentProperty.Component.EditorSwitchToolTip}'
                                Command='pg:PropertyEditorCommands.SwitchMajorMinorFlow'
                                CommandParameter='{Binding}'>
                            <Image Source='/VO;component/Images/Operation/switch.png'
                                   Margin='5' />
                        </Button>
                        <TextBlock Grid.Column='1' Grid.Row='0'
                                   Text='{Binding ParentProperty.Component.EditorMajorLabel}'
                                   ToolTip='{Binding ParentProperty.Component.EditorMajorToolTip}'
                                   Margin='5,0' />
                        <TextBox Grid.Column='2' Grid.Row='0'
                                 Text='{Binding ParentProperty.Component.MajorFlow, UpdateSourceTrigger=PropertyChanged}' />
                        <TextBlock Grid.Column='1' Grid.Row='1'
                                   Text='{Binding ParentProperty.Component.EditorMinorLabel}'
                                   ToolTip='{Binding ParentProperty.Component.EditorMinorToolTip}'
                                   Margin='5,0' />
                        <TextBox Grid.Column='2' Grid.Row='1'
                                 Text='{Binding ParentProperty.Component.MinorFlow, UpdateSourceTrigger=PropertyChanged}' />
                    </Grid>
                </DataTemplate>";
            // XamlReader.Load parses the UTF-8 bytes into the template; the stream is disposed
            // after loading.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                this.InlineTemplate =
                  XamlReader.Load(stream) as DataTemplate;

        }

        /// <summary>
        /// A single Glyph is wrapped in an array, a collection of VALRENOObject is filtered to its
        /// Glyphs, and any other component leaves list null so nothing changes.
        /// </summary>
        public override void SwitchMajorMinorFlow(PropertyItemValue propertyValue, IInputElement commandSource)
        {
            IEnumerable<Glyph> list = null;
            if (propertyValue.ParentProperty.Component is Glyph)
                list = new Glyph[] { propertyValue.ParentProperty.Component as Glyph };
            else if (propertyValue.ParentProperty.Component is IEnumerable<VALRENOObject>)
                list = (propertyValue.ParentProperty.Component as IEnumerable<VALRENOObject>).OfType<Glyph>();

            if (list != null)
            {
                // Each Glyph toggles its own state rather than all taking a common one. Example:
                // two Glyphs with MajorFirst true and false become false and true; a null value
                // reads as false through Convert.ToBoolean and so becomes true.
                foreach (Glyph _sourceGlyph in list)
                {
                    //Toggles MajorFirst to the other state.
                    _sourceGlyph.SetPropertyValue("MajorFirst", !Convert.ToBoolean(_sourceGlyph.GetPropertyValue("MajorFirst")));
                    // Only connectors in the glyph's scenario whose ParentGlyph is this glyph are
                    // notified; raising ColorBrush makes views bound to it read it again.
                    foreach (Connector connector in _sourceGlyph.Scenario.VisualItemSource.OfType<Connector>().Where(item => item.ParentGlyph == _sourceGlyph))
                    {
                        //Refreshes the connectors coloring.
                        connector.OnPropertyChanged("ColorBrush");
                    }
                }
            }

        }

    }

}

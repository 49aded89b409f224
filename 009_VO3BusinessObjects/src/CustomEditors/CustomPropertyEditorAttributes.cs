/*
 * Attributes that tell a WPF property grid which editor template to use for a property. Each names
 * its template by a type name string with its assembly. Every constructor puts the attribute
 * itself into Params, so the template receives the whole attribute and reads its settings from it.
 * CrossSectionEditorAttribute and CollectionEditorAttribute share GenericTemplate and nearly the
 * same settings, while each of the others selects a template of its own.
 */
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.CustomEditors
{
    /// <summary>
    /// Has no settings of its own; the template receives only the attribute instance.
    /// </summary>
    public class OtthymoWaterQualityEditorAttribute : PropertyEditorAttribute
    {
        public OtthymoWaterQualityEditorAttribute()
            : base("VO3.Windows.PropertyEditor.Templates.OtthymoWaterQualityTemplate, VO")
        {
            Params = new object[]{this};
        }
    }

    /// <summary>
    /// Same settings as CollectionEditorAttribute but without IsEditable.
    /// </summary>
    public class CrossSectionEditorAttribute : PropertyEditorAttribute
    {
        public string EditorName
        {
            get;
            set;
        }
        
        public int MaxRows
        {
            get;
            set;
        }

        public bool DisplayChart
        {
            get;
            set;
        }

        public string ChartTitle
        {
            get;
            set;
        }

        public string SortedColumnName
        {
            get;
            set;
        }

        public string ChartXAxis
        {
            get;
            set;
        }

        public string ChartYAxis
        {
            get;
            set;
        }

        public bool ChartIsBarChart
        {
            get;
            set;
        }

        /// <summary>
        /// Every argument except editorName is optional, so a usage can name only the chart or
        /// sorting options it needs. The defaults are 0, empty strings and false.
        /// </summary>
        public CrossSectionEditorAttribute(string editorName, int maxRows = 0, string sortedColumnName = "", bool displayChart = false, string chartTitle = "", string chartXAxis = "", string chartYAxis = "", bool chartIsBarChart = false)
            : base("VO3.Windows.PropertyEditor.Templates.GenericTemplate, VO")
        {
            EditorName = editorName;
            DisplayChart = displayChart;
            ChartTitle = chartTitle;
            ChartXAxis = chartXAxis;
            ChartYAxis = chartYAxis;
            MaxRows = maxRows;
            SortedColumnName = sortedColumnName;
            ChartIsBarChart = chartIsBarChart;
            // Params holds a reference to this instance, not copies of its values, so its position
            // relative to the property assignments does not change what the template reads.
            Params = new object[] { this };
        }
    }

    /// <summary>
    /// Describes up to two check boxes. Each is tied to a property given by name as a string and
    /// labelled by its own text.
    /// </summary>
    public class CheckBoxEditorAttribute : PropertyEditorAttribute
    {
        public string IsCheckedPropertyName
        {
            get;
            set;
        }

        public string CheckBoxText
        {
            get;
            set;
        }

        public string IsCheckedPropertyName2
        {
            get;
            set;
        }

        public string CheckBoxText2
        {
            get;
            set;
        }

        public CheckBoxEditorAttribute(string isCheckedPropertyName, string checkBoxText, string isCheckedPropertyName2, string checkBoxText2)
            : base("VO3.Windows.PropertyEditor.Templates.CheckBoxTemplate, VO")
        {
            // Setting Params before the properties still works, because the array holds the
            // attribute instance, whose later assignments are visible through it.
            Params = new object[] { this };
            IsCheckedPropertyName = isCheckedPropertyName;
            CheckBoxText = checkBoxText;

            IsCheckedPropertyName2 = isCheckedPropertyName2;
            CheckBoxText2 = checkBoxText2;
        }
    }

    /// <summary>
    /// Carries the CrossSectionEditorAttribute settings plus IsEditable.
    /// </summary>
    public class CollectionEditorAttribute : PropertyEditorAttribute
    {
        public string EditorName
        {
            get;
            set;
        }

        public int MaxRows
        {
            get;
            set;
        }

        public bool DisplayChart
        {
            get;
            set;
        }

        public string ChartTitle
        {
            get;
            set;
        }

        public string SortedColumnName
        {
            get;
            set;
        }

        public string ChartXAxis
        {
            get;
            set;
        }

        public string ChartYAxis
        {
            get;
            set;
        }

        public bool ChartIsBarChart
        {
            get;
            set;
        }

        public bool IsEditable
        {
            get;
            set;
        }


        /// <summary>
        /// isEditable defaults to true, so a read-only grid must pass false.
        /// </summary>
        public CollectionEditorAttribute(string editorName, int maxRows = 0, string sortedColumnName = "", bool displayChart = false, string chartTitle = "", string chartXAxis = "", string chartYAxis = "", bool chartIsBarChart = false, bool isEditable = true)
            : base("VO3.Windows.PropertyEditor.Templates.GenericTemplate, VO")
        {
            EditorName = editorName;
            DisplayChart = displayChart;
            ChartTitle = chartTitle;
            ChartXAxis = chartXAxis;
            ChartYAxis = chartYAxis;
            MaxRows = maxRows;
            SortedColumnName = sortedColumnName;
            ChartIsBarChart = chartIsBarChart;
            IsEditable = isEditable;
            Params = new object[] { this };
        }
    }

    /// <summary>
    /// Names the property that supplies the combo box items, plus options for an empty entry, an
    /// editor and the display path.
    /// </summary>
    public class ComboBoxEditAttribute : PropertyEditorAttribute
    {
        public string DatasourceProperty
        {
            get;
            set;
        }

        public bool IncludeNull
        {
            get;
            set;
        }

        public bool ShowEditor
        {
            get;
            set;
        }

        public string EmptyString
        {
            get;
            set;
        }

        public string DisplayPath
        {
            get;
            set;
        }

        /// <summary>
        /// The includeEmpty argument is stored in IncludeNull; the names differ, but it is the same
        /// flag.
        /// </summary>
        public ComboBoxEditAttribute(string datasourceProperty, bool includeEmpty, bool showEditor = false, string emptyString = "", string displayPath = "")
            : base("VO3.Windows.PropertyEditor.Templates.ComboBoxTemplate, VO")
        {
            DatasourceProperty = datasourceProperty;
            IncludeNull = includeEmpty;
            ShowEditor = showEditor;
            EmptyString = emptyString;
            DisplayPath = displayPath;
            Params = new object[] { this };
        }
    }

    public class FilePathEditAttribute : PropertyEditorAttribute
    {
        public string Filter
        {
            get;
            set;
        }

        /// <summary>
        /// The filter string is kept unchanged in Filter for the file path template to read.
        /// </summary>
        public FilePathEditAttribute(string fileFilter)
            : base("VO3.Windows.PropertyEditor.Templates.FilePathTemplate, VO")
        {
            Params = new object[] { this };
            Filter = fileFilter;
        }
    }

    /// <summary>
    /// Like the remaining parameterless attributes, this one only selects its template and passes
    /// itself through Params.
    /// </summary>
    public class OtthymoDiverthydFlowEditorAttribute : PropertyEditorAttribute
    {
        public OtthymoDiverthydFlowEditorAttribute()
            : base("VO3.Windows.PropertyEditor.Templates.OtthymoDiverthydFlowTemplate, VO")
        {
            Params = new object[] { this };
        }
    }

    public class QualhymoReachSourceEditorAttribute : PropertyEditorAttribute
    {
        public QualhymoReachSourceEditorAttribute()
            : base("VO3.Windows.PropertyEditor.Templates.QualhymoReachSourceTemplate, VO")
        {
            Params = new object[] { this };
        }
    }

    public class SwitchFlowEditorAttribute : PropertyEditorAttribute
    {
        public SwitchFlowEditorAttribute()
            : base("VO3.Windows.PropertyEditor.Templates.SwitchFlowTemplate, VO")
        {
            Params = new object[] { this };
        }
    }

    /// <summary>
    /// Selects the WPG template and carries no settings.
    /// </summary>
    public class WPGEditAttribute : PropertyEditorAttribute
    {

        public WPGEditAttribute()
            : base("VO3.Windows.PropertyEditor.Templates.WPGTemplate, VO")
        {
            Params = new object[] { this };
        }
    }
}

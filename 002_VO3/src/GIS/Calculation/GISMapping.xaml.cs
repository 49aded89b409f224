/*
 * Lets the user map each variable of the active scenario to a feature layer and field of its GIS
 * map, and manage variables, formulas and configuration files. Mappings holds one Mapping per
 * scenario variable, and Layers the map's imported feature layers wrapped for selection; both are
 * rebuilt by InitializeContainers at start and after an import. The layer and field a user picks
 * stay on the Mapping rows and are written back to the variables only by CommitMappings, which
 * runs when the window is closed through OK. Any other way of closing asks for confirmation and
 * leaves the variables untouched. Mapping, LayerWrapper and FieldWrapper are the row and choice
 * objects shown in the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThirdParty.Logger;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;
using System.IO;
using VO3.BusinessObjects.GIS.Calculation.VariableType;
using VO3.BusinessObjects.GIS.Calculation;
using ThirdParty.Controls;
using VO3.Properties;
using VO3.Custom_Controls.GIS.Calculation;
using ESRI.ArcGIS.Carto;

namespace VO3.GIS.Calculation
{
    /// <summary>
    /// Interaction logic for GISMapping.xaml
    /// </summary>
    public partial class GISMapping : Window
    {
        public static readonly RoutedUICommand AddCommand = new RoutedUICommand("Add", "Add", typeof(GISMapping));
        public static readonly RoutedUICommand EditCommand = new RoutedUICommand("Edit", "Edit", typeof(GISMapping));
        public static readonly RoutedUICommand DeleteCommand = new RoutedUICommand("Delete", "Delete", typeof(GISMapping));
        /// <summary>
        /// Set only by OK_Click, and it tells Window_Closing to commit rather than ask, so a close
        /// after a failed commit still takes the commit path.
        /// </summary>
        bool _closeFromButton = false;
        private ObservableCollection<Mapping> _mappings;
        private RelayCommand _importConfigurationFileCommand;
        private RelayCommand _exportConfigurationFileCommand;
        /// <summary>
        /// Created on first read, so InitializeContainers can call Clear on it before anything was
        /// assigned.
        /// </summary>
        public ObservableCollection<Mapping> Mappings 
        {
            get 
            {
                if (_mappings == null)
                {
                    _mappings = new ObservableCollection<Mapping>();
                }

                return _mappings; 
            }
            set
            {
                _mappings = value;
            }
        }
        /// <summary>
        /// Replaced as a whole by InitializeContainers and holds only imported layers whose
        /// ArcLayer is a FeatureLayer.
        /// </summary>
        public ObservableCollection<LayerWrapper> Layers { get; set; }
        public Scenario CurrentScenario { get; set; }

        /// <summary>
        /// InitializeContainers runs before InitializeComponent so that Mappings and Layers are
        /// filled when the markup's bindings first read them.
        /// </summary>
        public GISMapping()
        {
            this.DataContext = this;
            CurrentScenario = Scenario.ActiveScenario;
            InitializeContainers();
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close through OK commits the mappings, and when CommitMappings reports false the
            // close is cancelled so the user can correct the rows.
            if (_closeFromButton)
            {
                if (!CommitMappings())
                {
                    MessageBox.Show("Committing Failed, Please check for errors", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Cancel = true;
                }
            }
            else
            {
                // Any other close asks first and stays open when the user answers No, and no
                // mappings are committed on this path.
                if (MessageBoxResult.No == MessageBox.Show(Properties.Resources.VO3_Q_CONFIRMCLOSE, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void bnImport_Click(object sender, RoutedEventArgs e)
        {
            FileDialogs.OpenFileDialog(Properties.Resources.GIS_ADDLAYER, "");
        }

        /// <summary>
        /// Closes the window, which commits the mappings.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _closeFromButton = true;
            this.Close();
        }

        /// <summary>
        /// Opens another modal window that allows the management of formulas.
        /// </summary>
        private void ManageFormulas_Click(object sender, RoutedEventArgs e)
        {
            // Owned by this window's owner, and shown modally, so this method resumes only after
            // the formula manager closes.
            var formulaManager = new GISFormulas();
            formulaManager.Owner = this.Owner;
            formulaManager.ShowDialog();
        }

        private void bnAddLookup_Click(object sender, RoutedEventArgs e)
        {
            // A lookup variable with an empty name bound to the scenario map is handed to the
            // editor, and it is added to the scenario and the grid only when the editor is
            // accepted.
            LookupVariable variableLookup = new LookupVariable(string.Empty, CurrentScenario.GISMap);
            VariableLookupEdit lookupEdit = new VariableLookupEdit(variableLookup, CurrentScenario);
            lookupEdit.Owner = this;
            if (lookupEdit.ShowDialog().Value)
            {
                CurrentScenario.AddVariable(variableLookup);
                Mappings.Add(new Mapping(variableLookup));
            }
        }
        #region Add
        private void AddCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Adds a new Mapping to the current Mappings.
        /// </summary>
        private void AddCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // New variables added through this command are feature-layer variables, and a
                // cancelled editor leaves the scenario unchanged.
                Variable variable = new FeatureLayerVariable(string.Empty, CurrentScenario.GISMap);
                VariableEdit variableEdit = new VariableEdit(variable);
                variableEdit.Owner = this;
                if (variableEdit.ShowDialog().Value)
                {
                    CurrentScenario.AddVariable(variable);
                    Mappings.Add(new Mapping(variable));
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion
        #region Edit
        private void EditCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _mappingGrid.SelectedItem != null;
        }

        /// <summary>
        /// Opens an editor for the variable of the Mapping the user has highlighted.
        /// </summary>
        private void EditCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Mapping mapping = (Mapping)_mappingGrid.SelectedItem;
                var variable = mapping.Variable;
                Window window;
                // Any variable that is not a feature-layer variable opens the lookup editor, and
                // it is passed through an as-cast to LookupVariable.
                if (!(variable is FeatureLayerVariable))
                {
                    window = new VariableLookupEdit(variable as LookupVariable, CurrentScenario);
                }
                else
                {
                    window = new VariableEdit(variable);
                }
                
                window.Owner = this;
                if (window.ShowDialog().Value)
                {
                    // The editors change the variable in place, so the grid rows are refreshed to
                    // show the new values.
                    _mappingGrid.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region Delete
        private void DeleteCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _mappingGrid.SelectedItem != null;
        }

        /// <summary>
        /// Removes the highlighted Mapping from the Mappings list.
        /// </summary>
        private void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Mapping mapping = (Mapping)_mappingGrid.SelectedItem;
            // The removal goes ahead when the variable is used by no formula, or when the user
            // answers Yes to the warning; for example a variable used by two formulas asks first,
            // and answering No returns with nothing removed.
            if (!(mapping.Variable.Formulas.Count == 0 || (mapping.Variable.Formulas.Count > 0 && MessageBox.Show(Properties.Resources.GIS_VARIABLE_W_DELETE, Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)))
            {
                return;
            }
            // The mapping row, the scenario's variable and every formula's reference to it are
            // removed, so no formula keeps pointing at a deleted variable.
            Mappings.Remove(mapping);
            CurrentScenario.Variables.Remove(mapping.Variable);
            foreach (Formula formula in mapping.Variable.Formulas)
            {
                formula.Variables.Remove(mapping.Variable);
            }
        }
        #endregion

        #region Import Configuration
        /// <summary>
        /// Created on first access and cached, and with no CanExecute predicate given, so it can be
        /// invoked at any time.
        /// </summary>
        public ICommand ImportConfigurationFileCommand
        {
            get
            {
                if (_importConfigurationFileCommand == null)
                {
                    _importConfigurationFileCommand = new RelayCommand(param => ImportConfigurationFileExecuted());
                }
                return _importConfigurationFileCommand;
            }
        }

        /// <summary>
        /// Imports formulas and variables from a configuration file
        /// </summary>
        private void ImportConfigurationFileExecuted()
        {
            var fileName = FileDialogs.OpenFileDialog(Properties.Resources.VO3_CONFIG_FILE, "");
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                try
                {
                    // Configuration.Open returning null is turned into an exception so that the
                    // catch below reports it the same way as any other import error.
                    var configuration = Configuration.Open(fileName);
                    if (configuration == null)
                    {
                        throw new Exception(Properties.Resources.VO3_CONFIG_E_IMPORT);
                    }

                    foreach (var variable in configuration.Variables)
                    {
                        // Variables are added to the scenario and then bound to the current map,
                        // and the formulas follow after them, so formulas come in after the
                        // variables they may use.
                        Scenario.ActiveScenario.AddVariable(variable);
                        variable.Map = CurrentScenario.GISMap;
                    }

                    foreach (var formula in configuration.Formulas)
                    {
                        Scenario.ActiveScenario.AddFormula(formula);
                    }

                    // Rebuilds the grid rows and layer choices so the imported variables appear
                    // and stale layer links are cleared.
                    InitializeContainers();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        #endregion

        #region Export Configuration
        public ICommand ExportConfigurationFileCommand
        {
            get
            {
                if (_exportConfigurationFileCommand == null)
                {
                    _exportConfigurationFileCommand = new RelayCommand(param => ExportConfigurationFileExecuted());
                }
                return _exportConfigurationFileCommand;
            }
        }

        /// <summary>
        /// Exports formulas and variables to a configuration file
        /// </summary>
        private void ExportConfigurationFileExecuted()
        {
            var fileName = FileDialogs.SaveFileDialog(Properties.Resources.VO3_CONFIG_FILE, "");
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // The file holds the scenario's formulas and variables, and a false return from
                // Save shows an error box.
                var config = new Configuration(CurrentScenario.Formulas, CurrentScenario.Variables);
                if (!config.Save(fileName))
                {
                    MessageBox.Show(Properties.Resources.VO3_CONFIG_E_EXPORT, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Rebuilds Mappings from the scenario's variables and Layers from the map's current
        /// layers.
        /// </summary>
        private void InitializeContainers()
        {
            Mappings.Clear();
            foreach (var Variable in CurrentScenario.Variables)
            {
                // A feature-layer variable whose layer is no longer in the map has its layer and
                // field reset to null before its row is built; for example, after a layer is
                // removed from the map, its variables show no layer or field.
                if (Variable is FeatureLayerVariable && !CurrentScenario.GISMap.Layers.Contains(((FeatureLayerVariable)Variable).Layer))
                {
                    ((FeatureLayerVariable)Variable).Layer = null;
                    ((FeatureLayerVariable)Variable).Field = null;
                }
                Mappings.Add(new Mapping(Variable));
            }

            Layers = Wrap(CurrentScenario.GISMap.Layers);
        }

        /// <summary>
        /// Wraps the imported feature layers for display and interaction in the UI.
        /// </summary>
        private ObservableCollection<LayerWrapper> Wrap(IEnumerable<GenericLayer> layers)
        {
            // Only imported layers whose ArcLayer is an ArcGIS FeatureLayer are offered, because
            // LayerWrapper reads fields through IFeatureLayer.
            var wrappers = new ObservableCollection<LayerWrapper>();

            foreach (var layer in layers.OfType<ImportedLayer>())
            {
                if(layer.ArcLayer is FeatureLayer)
                {
                    wrappers.Add(new LayerWrapper(layer));
                }
            }
            return wrappers;
        }

        /// <summary>
        /// Commits the selected layers and fields of the Mappings to their Variables.
        /// </summary>
        private bool CommitMappings()
        {
            // Each mapping is written back in its own try, so an exception on one row does not
            // stop the rows after it.
            var success = true;
            int completedCount = 0;            
            foreach (Mapping mapping in Mappings)
            {
                try
                {
                    if (mapping.Variable is FeatureLayerVariable)
                    {
                        // A null selection leaves the variable's existing layer or field as it
                        // was, and the field is stored by name.
                        if (mapping.SelectedLayer != null)
                        {
                            ((FeatureLayerVariable)mapping.Variable).Layer = mapping.SelectedLayer.Layer;
                        }
                        if (mapping.SelectedField != null)
                        {
                            ((FeatureLayerVariable)mapping.Variable).Field = mapping.SelectedField.Field.Name;
                        }
                    }
                    completedCount++;
                }
                catch (Exception)
                {
                }
            }
            return success;
        }
        #endregion
    }

    /// <summary>
    /// One grid row, holding a variable together with the layer and field the user has picked for
    /// it, which CommitMappings copies back to the variable.
    /// </summary>
    public class Mapping : System.ComponentModel.INotifyPropertyChanged
    {
        public Variable Variable { get; set; }
        public LayerWrapper _selectedLayer;
        public LayerWrapper SelectedLayer
        {
            get { return _selectedLayer; }
            set {
                // != compares references, since LayerWrapper overrides Equals but not the
                // operator, so any other wrapper instance, even one for the same layer name,
                // clears the field picked under the old layer.
                if (_selectedLayer != value)
                {
                    SelectedField = null;
                }
                _selectedLayer = value;
                OnPropertyChanged("SelectedLayer");
            }
        }

        public FieldWrapper _selectedField;
        public FieldWrapper SelectedField
        {
            get { return _selectedField; }
            set
            {
                _selectedField = value;
                OnPropertyChanged("SelectedField");
            }
        }

        public Type SelectedType { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// For a feature-layer variable the row is pre-filled from the variable's current layer and
        /// field, and any exception is logged, leaving the row as far as it got.
        /// </summary>
        public Mapping(Variable variable)
        {
            try
            {
                Variable = variable;

                if (variable is FeatureLayerVariable)
                {
                    FeatureLayerVariable floatParameter = (FeatureLayerVariable)variable;
                    if (floatParameter.Layer != null)
                    {
                        // The layer is set before the field because setting SelectedLayer clears
                        // SelectedField.
                        SelectedLayer = new LayerWrapper(floatParameter.Layer);
                    }
                    if (((FeatureLayerVariable)variable).Field != null)
                    {
                        // The field is found by looking up the variable's field name in the
                        // layer's feature class, then reading that field by its index.
                        SelectedField = new FieldWrapper(((floatParameter.Layer.ArcLayer as ESRI.ArcGIS.Carto.IFeatureLayer).FeatureClass.Fields).get_Field(((ESRI.ArcGIS.Carto.IFeatureLayer)floatParameter.Layer.ArcLayer).FeatureClass.FindField(floatParameter.Field)));
                    }
                }

            }
            catch (Exception ex)                    
            {
                Logger.Log.Debug(ex);
            }
        }

        public void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Wraps a GIS layer with its name and a FieldWrapper for each field of its feature class, for
    /// the layer and field choices.
    /// </summary>
    public class LayerWrapper
    {
        public string Name { get; set; }
        public ObservableCollection<FieldWrapper> Fields { get; set; }
        public GenericLayer Layer { get; set; }

        public LayerWrapper(GenericLayer layer)
        {
            // When an imported layer's file no longer exists on disk, the constructor returns
            // early, and Name, Fields and Layer stay null.
            if (layer is ImportedLayer && !File.Exists(((ImportedLayer)layer).FilePath.CurrentFilePath))
                return;
            Fields = new ObservableCollection<FieldWrapper>();
            // With no ArcLayer, Fields stays empty and Name and Layer stay null.
            if (layer.ArcLayer != null)
            {
                Name = layer.ArcLayer.Name;
                Layer = layer;
                // Adds one FieldWrapper per field, in the order of the feature class's Fields, and
                // reads them through an IFeatureLayer cast.
                for (int i = 0; i < (layer.ArcLayer as ESRI.ArcGIS.Carto.IFeatureLayer).FeatureClass.Fields.FieldCount; i++)
                {
                    Fields.Add(new FieldWrapper(((ESRI.ArcGIS.Carto.IFeatureLayer)layer.ArcLayer).FeatureClass.Fields.get_Field(i)));
                }
            }
        }
        /// <summary>
        /// Two wrappers are equal when their names match, so wrappers built separately for the same
        /// layer count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LayerWrapper))
            {
                return false;
            }
            return this.Name == ((LayerWrapper)obj).Name;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Wraps an ArcGIS field, copying its name for display.
    /// </summary>
    public class FieldWrapper
    {
        public string Name { get; set; }
        public ESRI.ArcGIS.Geodatabase.IField Field { get; set; }

        public FieldWrapper(ESRI.ArcGIS.Geodatabase.IField field)
        {
            Name = field.Name;
            Field = field;
        }

        /// <summary>
        /// Equality is by name, so a wrapper made separately, as in the Mapping constructor, equals
        /// the one with the same name in a LayerWrapper's Fields list.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            FieldWrapper fieldObj = obj as FieldWrapper;
            if (fieldObj == null)
            {
                return false;
            }

            return this.Name == fieldObj.Name;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

/*
 * Imports shapefile features into a chosen map layer type, letting the user map each offered
 * property of that type to an input field, a fixed text or a fixed enum value. Setting
 * SelectedType rebuilds LayerProperties by reflection, and choosing a file fills InputFields with
 * the shapefile's field names; auto-mapping, clearing, and saving or loading mappings all work
 * over those two collections. On import the file's geometry kind is checked against the target
 * layer, and an existing layer prompts for append, overwrite or cancel. Each feature then becomes
 * a Glyph: mapped values are set directly, except enum-typed ones, which are gathered and resolved
 * per property through an EnumMapper dialog. The finished glyphs go to the active scenario as one
 * undoable insert command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.Interfaces;

namespace VO3.GIS.SWMM
{
    #region Classes

    /// <summary>
    /// A lightweight property grid selection class
    /// </summary>
    [DataContract]//Must use DataContract so that class gets saved properly
    public class ImportLayerItem : VALRENO.VALRENOObject
    {
        /// <summary>
        /// The three mapping sources are mutually exclusive: assigning a non-null value to any of
        /// them clears the other two through their setters, so at most one is set at a time.
        /// </summary>
        private string _selectedField;
        private Enum _enumValue;
        private string _stringValue;

        /// <summary>
        /// The reflected property of the selected glyph type that this row maps; save and load
        /// identify rows by its Name.
        /// </summary>
        public System.Reflection.PropertyInfo PropertyInfo { get; set; }
        /// <summary>
        /// Name of the input shapefile field whose value is read from every feature during import;
        /// it takes precedence over any fixed value.
        /// </summary>
        public string SelectedField
        {
            get
            {
                return _selectedField;
            }
            set
            {
                if (_selectedField == value) return;//No change

                // Only a non-null value clears the others, so the null assignments in ClearMapping
                // each touch just their own field, and an already-null target returns early
                // without cascading further.
                if (value != null)
                {
                    EnumValue = null;
                    StringValue = null;
                }
                _selectedField = value;
                OnPropertyChanged("SelectedField");
            }
        }
        /// <summary>
        /// A fixed enum value applied to every imported glyph when no field is selected; it is
        /// typed as the base Enum so one row class can serve any enum-typed property.
        /// </summary>
        public Enum EnumValue
        {
            get
            {
                return _enumValue;
            }
            set
            {
                if (_enumValue == value) return;//No change

                if (value != null)
                {
                    StringValue = null;
                    SelectedField = null;
                }
                _enumValue = value;
                OnPropertyChanged("EnumValue");
            }
        }

        /// <summary>
        /// Fixed text applied to every imported glyph when neither a field nor an EnumValue is set;
        /// whitespace-only text is ignored at import.
        /// </summary>
        public string StringValue
        {
            get
            {
                return _stringValue;
            }
            set
            {
                if (_stringValue == value) return;//No change

                if (value != null)
                {
                    EnumValue = null;
                    SelectedField = null;
                }
                _stringValue = value;
                OnPropertyChanged("StringValue");
            }
        }

        /// <summary>
        /// Returns the row to unmapped; because of the early returns, only sources that were
        /// actually set raise change notifications.
        /// </summary>
        public void ClearMapping()
        {
            SelectedField = null;
            EnumValue = null;
            StringValue = null;
        }
    }

    /// <summary>
    /// A lightweight class just for mapping import layers to-from files
    /// </summary>
    [DataContract]//Must use DataContract so that class gets saved properly
    public class ImportLayerExport
    {
        /// <summary>
        /// Serialized form of one ImportLayerItem row; on load, PropertyName is matched to the
        /// current rows ignoring case.
        /// </summary>
        [DataMember]
        public string PropertyName { get; set; }
        [DataMember]
        public string SelectedField { get; set; }
        /// <summary>
        /// The enum is kept as its integer value and rebuilt on load with Enum.ToObject against the
        /// target property's type, so the file carries no enum type name; a saved 2 becomes
        /// whichever member of that property's enum equals 2.
        /// </summary>
        [DataMember]
        public int? EnumValue { get; set; }
        [DataMember]
        public string StringValue { get; set; }
    }

    #endregion

    /// <summary>
    /// Interaction logic for ImportLayers.xaml
    /// </summary>
    public partial class ImportLayers : Window, INotifyPropertyChanged
    {
        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Its Scenario supplies the command types and hydrograph numbers, and its local layers are
        /// the import targets.
        /// </summary>
        public GenericMap Map { get; set; }

        private string _inputFilePath;
        /// <summary>
        /// Path of the chosen shapefile; bnInputSource_Click loads it to list fields, and
        /// GeometryCheck loads it again at import time.
        /// </summary>
        public string InputFilePath
        {
            get
            {
                return _inputFilePath;
            }
            set
            {
                _inputFilePath = value;
                OnPropertyChanged("InputFilePath");
            }
        }

        private bool _showRequiredPropertiesOnly;
        /// <summary>
        /// Toggling re-filters LayerProperties in place instead of rebuilding it, so rows that stay
        /// visible keep their mappings, while rows that are removed and later restored come back
        /// unmapped.
        /// </summary>
        public bool ShowRequiredPropertiesOnly
        {
            get
            {
                return _showRequiredPropertiesOnly;
            }
            set
            {
                _showRequiredPropertiesOnly = value;
                OnPropertyChanged("ShowRequiredPropertiesOnly");
                UpdateLayerProperties(true);
            }
        }

        /// <summary>
        /// Field names of the loaded shapefile in field-index order, offered as the choices for
        /// each row's SelectedField.
        /// </summary>
        public ObservableCollection<string> InputFields { get; set; }
        public ObservableCollection<ImportLayerItem> LayerProperties { get; set; }
        public List<Type> CommandTypes { get; set; }

        private Type _selectedType;
        /// <summary>
        /// Any change discards every row together with its mapping and rebuilds the list from the
        /// new type; setting null leaves the list empty.
        /// </summary>
        public Type SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                _selectedType = value;
                LayerProperties.Clear();
                UpdateLayerProperties(false);
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Exceptions during setup, including from InitializeComponent, are logged at debug level
        /// and not rethrown.
        /// </summary>
        public ImportLayers(GenericMap map)
        {
            try
            {
                VALRENO.Common.BindingErrorTraceListener.SetTrace();
                Map = map;
                LayerProperties = new ObservableCollection<ImportLayerItem>();
                InputFields = new ObservableCollection<string>();
                CommandTypes = map.Scenario.GetCommandTypes().ToList();
                InitializeComponent();
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Maps each row to the first input field whose name, with underscores removed, equals the
        /// first ten characters of the property name, ignoring case; ten matches the dBASE
        /// field-name limit in shapefiles. Rows with no match keep their current mapping.
        /// </summary>
        private void bnAutoMap_Click(object sender, RoutedEventArgs e)
        {
            if (_cbLayer.SelectedItem == null)
            { MessageBox.Show(Properties.Resources.IMPORTLAYER_E_SELECTLAYER, Title, MessageBoxButton.OK, MessageBoxImage.Error); return; }
            if (String.IsNullOrWhiteSpace(InputFilePath))
            { MessageBox.Show(Properties.Resources.IMPORTLAYER_E_SELECTFILE, Title, MessageBoxButton.OK, MessageBoxImage.Error); return; }

            // A matched row loses any fixed text or enum value, because setting SelectedField
            // clears them.
            foreach (ImportLayerItem ilp in LayerProperties)
            {
                foreach (string inputField in InputFields)
                {
                    // For a property named FlowRateMax, the left side is "flowratema", which
                    // matches a field named FLOW_RATE_MA once it is stripped and lowercased.
                    if (ilp.PropertyInfo.Name.Substring(0, Math.Min(10, ilp.PropertyInfo.Name.Length)).ToLower() ==
                        inputField.Replace("_", "").ToLower())
                    {
                        ilp.SelectedField = inputField;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the import only when a target type is chosen and the shapefile's geometry kind fits
        /// the target layer; after success the map is refreshed.
        /// </summary>
        private void bnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedType == null)
                { MessageBox.Show(Properties.Resources.IMPORTLAYER_E_SELECTLAYER, Title, MessageBoxButton.OK, MessageBoxImage.Error); return; }
                // A non-null result both passes the check and is the loaded layer that ImportLayer
                // reads features from.
                FeatureLayerClass flc = GeometryCheck();
                if (flc == null)
                { MessageBox.Show(Properties.Resources.IMPORTLAYER_E_LAYERGEOMETRY, Title, MessageBoxButton.OK, MessageBoxImage.Error); return; }

                // False covers failures as well as the user cancelling the existing-layer prompt
                // or any enum lookup dialog.
                if (!ImportLayer(flc))
                { MessageBox.Show(Properties.Resources.IMPORTLAYER_E_IMPORTFAILEDCANCELED, Title, MessageBoxButton.OK, MessageBoxImage.Error); return; }

                MessageBox.Show(Properties.Resources.IMPORTLAYER_IMPORTSUCCESS, Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.Yes);
                Map.Refresh(false);
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
        }

        /// <summary>
        /// Chooses a shapefile and lists its fields; if a file was already chosen, the user must
        /// first agree to clear all mappings.
        /// </summary>
        private void bnInputSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileName = ThirdParty.Controls.FileDialogs.OpenFileDialog("Shape Files (*.shp)|*.shp", Title);
                if (string.IsNullOrEmpty(fileName)) return;

                //Check to see if anything has been mapped already
                if (!string.IsNullOrEmpty(_tbInputSource.Text))
                {
                    // Agreeing clears fixed texts and enum values as well as field mappings;
                    // declining keeps the previous file, its field list and every mapping
                    // unchanged.
                    if (MessageBox.Show(Properties.Resources.IMPORTLAYER_Q_CLEARMAPPING, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        foreach (ImportLayerItem lp in LayerProperties) lp.ClearMapping();
                    else return;
                }

                InputFilePath = fileName;
                InputFields.Clear();

                // InputFilePath and the cleared InputFields are already updated at this point, so
                // if the loaded layer is not a FeatureLayerClass, the exception from the loop is
                // only logged and the path stays set with an empty field list.
                FeatureLayerClass layer = global::GIS.BusinessObjects.GISFunctions.LoadEsriLayer(fileName) as FeatureLayerClass;
                
                for (int i = 0; i < layer.FieldCount; i++)
                {
                    InputFields.Add(layer.get_Field(i).Name);
                }
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
        }

        /// <summary>
        /// Unmaps every row but keeps the rows, the chosen file and its field list.
        /// </summary>
        private void bnClearMapping_Click(object sender, RoutedEventArgs e)
        {
            foreach (ImportLayerItem lp in LayerProperties)
                lp.ClearMapping();
        }

        /// <summary>
        /// Walks the public instance properties of _selectedType in PropertyOrder order and decides
        /// which belong in LayerProperties. With isToggleImportance false it only appends, after
        /// the SelectedType setter has cleared the list; with true it reconciles the existing list
        /// against ShowRequiredPropertiesOnly, adding or removing rows and leaving the rest
        /// untouched.
        /// </summary>
        private void UpdateLayerProperties(bool isToggleImportance)
        {
            // Order used for properties without PropertyOrderAttribute, so they sort after every
            // ordered one; because OrderBy is stable, they keep their relative GetProperties
            // order.
            PropertyOrderAttribute placebo = new PropertyOrderAttribute(int.MaxValue);

            try
            {
                if (_selectedType != null)
                {
                    //Get all the writable properties and their values to selected object.
                    foreach (PropertyInfo property in _selectedType.GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(item => (item.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute ?? placebo).Order))
                    {
                        //These are the property types that will not be allowed to select (basically types we do not allow multiselect on)
                        if (property.PropertyType != typeof(string) && (typeof(VALRENO.VALRENOObject).IsAssignableFrom(property.PropertyType) || typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType))) continue;

                        // Only properties that pass the type filter above reach here: strings pass
                        // even though string is IEnumerable, while VALRENOObject types and other
                        // enumerables are skipped. A property without Browsable counts as
                        // browsable, and one without ReadOnly counts as writable.
                        System.ComponentModel.BrowsableAttribute existsInProperties = property.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true).FirstOrDefault() as System.ComponentModel.BrowsableAttribute ?? new System.ComponentModel.BrowsableAttribute(true);
                        System.ComponentModel.ReadOnlyAttribute existsInROProperties = property.GetCustomAttributes(typeof(System.ComponentModel.ReadOnlyAttribute), true).FirstOrDefault() as System.ComponentModel.ReadOnlyAttribute ?? new System.ComponentModel.ReadOnlyAttribute(false);
                        bool isRequired = property.GetCustomAttributes(typeof(RequiredImportLayerAttribute), true).FirstOrDefault() is RequiredImportLayerAttribute;

                        // A required property is offered even when marked not browsable, but no
                        // property marked ReadOnly(true) is ever offered.
                        if (!existsInROProperties.IsReadOnly && (existsInProperties.Browsable || isRequired))
                        {
                            // Rebuild path: the list was just cleared, so each qualifying property
                            // gets a new unmapped row, limited to required ones when
                            // ShowRequiredPropertiesOnly is on.
                            if (!isToggleImportance)
                            {
                                //Create a new selection.
                                if (!ShowRequiredPropertiesOnly || isRequired)
                                    LayerProperties.Add(new ImportLayerItem() { PropertyInfo = property });
                            }
                            else
                            {
                                //If we're only showing the required then we have to delete the others
                                if (ShowRequiredPropertiesOnly)
                                {
                                    // Toggled on: finds this property's row by name and removes it
                                    // unless it is required, so required rows stay with their
                                    // mappings.
                                    ImportLayerItem ilpToDelete = LayerProperties.Where(item =>
                                    {
                                        if (item.PropertyInfo.Name == property.Name)
                                            return true;
                                        return false;
                                    }).FirstOrDefault();
                                    if (!isRequired && ilpToDelete != null)
                                        LayerProperties.Remove(ilpToDelete);
                                }
                                else if (LayerProperties.Where(item =>
                                {
                                    if (item.PropertyInfo.Name == property.Name)
                                        return true;
                                    return false;
                                }).FirstOrDefault() == null)
                                {
                                    // Toggled off: adds rows only for properties not already
                                    // listed, and always at the end. With required A and C listed
                                    // and order A, B, C, D, the result is A, C, B, D rather than
                                    // the PropertyOrder sequence.
                                    LayerProperties.Add(new ImportLayerItem() { PropertyInfo = property });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The method that does the actual import
        /// </summary>
        /// <returns></returns>
        private bool ImportLayer(FeatureLayerClass featureLayerClass)
        {
            // Becomes true only when the undo/redo stack accepts the insert; every earlier exit,
            // including the existing-layer prompt's Cancel, a cancelled enum dialog or any
            // exception, leaves it false.
            bool toReturn = false;

            try
            {
                // The target layer's spatial reference is the one that every imported geometry is
                // projected into.
                LocalLayer localLayer = Map.GetLocalLayer(SelectedType);
                ISpatialReference finalSR = ((IGeoDataset)localLayer.ArcLayer).SpatialReference;

                // Cancel at the existing-layer prompt ends the import before any feature is read;
                // with Overwrite, the layer's glyphs are already deleted when this returns.
                if (!ValidateLayerType(localLayer)) return toReturn;//The layer doesn't already exist.  Could be because user selected no to overwrite

                // A null filter selects every feature, and a non-recycling cursor returns a
                // separate feature object per row.
                IFeatureCursor fc = featureLayerClass.Search(null, false);
                IFeature esriFeature = null;
                List<Glyph> toInsert = new List<Glyph>();

                //Some special considerations with lookups must be considered here, so it gets a little more complicated than you might think
                Dictionary<System.Reflection.PropertyInfo, List<Tuple<Glyph, string>>> lookups = new Dictionary<System.Reflection.PropertyInfo, List<Tuple<Glyph, string>>>();

                // The ComReleaser releases the managed cursor when the using block ends, including
                // on the early return after a cancelled enum dialog.
                ESRI.ArcGIS.ADF.ComReleaser cr = new ESRI.ArcGIS.ADF.ComReleaser();
                using (cr)
                {

                    cr.ManageLifetime(fc);
                    while ((esriFeature = fc.NextFeature()) != null)
                    {
                        // Each feature becomes a new glyph of SelectedType, numbered with the
                        // scenario's NextHydrographNumber.
                        Glyph newGlyph = GlyphFactory.CreateGlyphInstance(SelectedType, Map.Scenario.NextHydrographNumber(), null);
                        // ShapeCopy gives the glyph its own geometry, so projecting it in place
                        // leaves the source feature's shape unchanged.
                        newGlyph.Geometry = esriFeature.ShapeCopy;
                        newGlyph.Geometry.Project(finalSR);

                        // For each row, a selected field wins; otherwise a fixed enum or a
                        // non-blank text is applied; a row with none of these leaves the property
                        // untouched.
                        foreach (ImportLayerItem ilp in LayerProperties)
                        {
                            if (ilp.SelectedField != null)
                            {
                                object value = esriFeature.get_Value(esriFeature.Fields.FindField(ilp.SelectedField));

                                // Non-enum properties take the raw field value right away; enum
                                // properties are deferred because the field text must first be
                                // matched to enum members in a dialog.
                                if (!ilp.PropertyInfo.PropertyType.IsEnum)
                                    newGlyph.SetPropertyValue(ilp.PropertyInfo.Name, value);
                                else
                                {
                                    //Time to do lookup stuff
                                    if (!lookups.ContainsKey(ilp.PropertyInfo))
                                        lookups.Add(ilp.PropertyInfo, new List<Tuple<Glyph, string>>());

                                    // Each entry pairs the glyph with its field text, so a single
                                    // dialog per property can map the texts and then write the
                                    // result back to every glyph; three features reading Open,
                                    // Open and Closed give three entries.
                                    lookups[ilp.PropertyInfo].Add(new Tuple<Glyph, string>(newGlyph, (value ?? "").ToString()));//Add even the null-value for a lookup
                                }
                            }
                            //If the user didn't select a field, and they added a value, then we need to add that value
                            else if (ilp.EnumValue != null || !String.IsNullOrWhiteSpace(ilp.StringValue))
                                newGlyph.SetPropertyValue(ilp.PropertyInfo.Name, (object)ilp.EnumValue ?? ilp.StringValue);//Enum has to be first because empty string is !null
                        }
                        // Glyphs are only collected here; nothing reaches the scenario until every
                        // lookup dialog has succeeded.
                        toInsert.Add(newGlyph);
                    }
                    fc.Flush();

                    // One EnumMapper dialog per enum property; cancelling any of them abandons the
                    // whole import, including the glyphs collected so far.
                    foreach (PropertyInfo lookup in lookups.Keys)
                    {
                        // The mapper receives every collected text, duplicates included.
                        EnumMapper em = new EnumMapper(lookup.PropertyType, lookups[lookup].Select(item => item.Item2));
                        em.Owner = this;
                        bool? result = em.ShowDialog();

                        if (result == null || !result.Value) return false;//User canceled

                        // A glyph whose text is missing from em.Lookup keeps that property unset.
                        foreach (var tuple in lookups[lookup])
                        {
                            //set the final property value here
                            if (em.Lookup.ContainsKey(tuple.Item2))
                                tuple.Item1.SetPropertyValue(lookup.Name, em.Lookup[tuple.Item2]);
                        }
                    }
                }

                // The insert command targets the scenario that the main view model reports as
                // active.
                Scenario scenario = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario;
                VALRENO.UndoRedo ur = scenario.UndoRedo;
                InsertRemoveGlyphsCommand irgc = new InsertRemoveGlyphsCommand(scenario, toInsert);
                irgc.Name = "Import Features";

                if (ur.InsertUndoRedo(irgc, true))
                {
                    toReturn = true;
                }
            }
            catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
            return toReturn;
        }

        /// <summary>
        /// Returns false only when the target layer is already on the map and the prompt ends as
        /// Cancel, which includes closing it; Overwrite deletes the layer's current glyphs before
        /// returning true, and Append returns true and keeps them.
        /// </summary>
        private bool ValidateLayerType(LocalLayer localLayer)
        {
            bool toReturn = true;

            if (Map.Layers.Contains(localLayer))
            {
                ImportLayerExistsWarning warning = new ImportLayerExistsWarning();
                warning.Owner = this;
                warning.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                warning.ShowDialog();

                if (warning.SelectedType == ImportLayerExistsWarning.ButtonType.Cancel)
                    toReturn = false;
                else if (warning.SelectedType == ImportLayerExistsWarning.ButtonType.Overwrite)
                    Map.Scenario.GlyphDelete(Map.GetLocalLayer(SelectedType).GetGlyphs());
            }
            return toReturn;
        }

        /// <summary>
        /// Loads the shapefile again and returns it only when its geometry matches the target
        /// layer: points to points, polygons to polygons, polylines to polylines. A target shape
        /// type other than these three accepts any input.
        /// </summary>
        private FeatureLayerClass GeometryCheck()
        {
            FeatureLayerClass inputFeatureLayer = global::GIS.BusinessObjects.GISFunctions.LoadEsriLayer(InputFilePath) as FeatureLayerClass;
            LocalLayer selectedLayer = Map.GetLocalLayer(SelectedType);

            if ((selectedLayer.ShapeType == global::GIS.BusinessObjects.ShapeTypes.Points && inputFeatureLayer.ShapeType != esriGeometryType.esriGeometryPoint) ||
                (selectedLayer.ShapeType == global::GIS.BusinessObjects.ShapeTypes.Polygons && inputFeatureLayer.ShapeType != esriGeometryType.esriGeometryPolygon) ||
                (selectedLayer.ShapeType == global::GIS.BusinessObjects.ShapeTypes.Polylines && inputFeatureLayer.ShapeType != esriGeometryType.esriGeometryPolyline))
                inputFeatureLayer = null;

            return inputFeatureLayer;
        }

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(name)); }
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Writes one entry per current row, unmapped rows included, to a file filtered by ".map"
        /// plus the lowercased type name; a type named Junction gives "*.mapjunction".
        /// </summary>
        private void bnSaveMapping_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();

            if (SelectedType != null)
            {
                save.Filter = String.Format("Mapping Files (*.map{0})|*.map{0}", SelectedType.Name.ToString().ToLowerInvariant());
                save.ShowDialog();

                // An empty FileName means the dialog was dismissed, and nothing is written.
                if (!String.IsNullOrWhiteSpace(save.FileName))
                {
                    List<ImportLayerExport> selections = new List<ImportLayerExport>();

                    foreach (ImportLayerItem ilp in LayerProperties)
                    {
                        ImportLayerExport ile = new ImportLayerExport();
                        ile.PropertyName = ilp.PropertyInfo.Name;
                        // The enum is saved as its underlying integer through Convert.ToInt32; the
                        // enum type is recovered from the property when the file is loaded.
                        if (ilp.EnumValue != null) ile.EnumValue = Convert.ToInt32(ilp.EnumValue);
                        ile.SelectedField = ilp.SelectedField;
                        ile.StringValue = ilp.StringValue;

                        selections.Add(ile);
                    }

                    VALRENO.Functions.SaveObject<ObservableCollection<ImportLayerExport>>(save.FileName, selections
                        , new List<Type>() { typeof(ImportLayerExport), typeof(List<ImportLayerExport>) });
                }
            }
        }

        /// <summary>
        /// Applies a saved mapping to the current rows by property name, ignoring case; entries for
        /// properties not shown now are skipped, and rows that are absent from the file keep their
        /// mapping.
        /// </summary>
        private void bnLoadMapping_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedType != null)
            {
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                open.Filter = String.Format("Mapping Files (*.map{0})|*.map{0}", SelectedType.Name.ToString().ToLowerInvariant());
                open.ShowDialog();

                if (!String.IsNullOrWhiteSpace(open.FileName))
                {
                    var res = VALRENO.Functions.OpenObject<List<ImportLayerExport>>(open.FileName, new List<Type>() { typeof(ImportLayerExport), typeof(List<ImportLayerExport>) });
                    Dictionary<string, ImportLayerItem> lookup = new Dictionary<string, ImportLayerItem>();

                    foreach (ImportLayerItem ilp in LayerProperties)
                    {
                        string propKey = ilp.PropertyInfo.Name.ToLowerInvariant();
                        // If two property names differ only in case, the first row wins.
                        if (!lookup.ContainsKey(propKey)) lookup.Add(propKey, ilp);
                    }

                    // Each entry is applied inside its own try, so a bad entry is logged and the
                    // remaining entries still load.
                    foreach (ImportLayerExport ile in res)
                    {
                        try
                        {
                            string propKey = ile.PropertyName.ToLowerInvariant();

                            if (lookup.ContainsKey(propKey))
                            {
                                ImportLayerItem ili = lookup[propKey];
                                // At most one source is applied, in the order field, then text,
                                // then enum; an entry with none of them leaves the row as it was
                                // instead of clearing it.
                                if (!string.IsNullOrWhiteSpace(ile.SelectedField)) ili.SelectedField = ile.SelectedField;
                                else if (!string.IsNullOrWhiteSpace(ile.StringValue)) ili.StringValue = ile.StringValue;
                                else if (ile.EnumValue.HasValue && ili.PropertyInfo.PropertyType.IsEnum) ili.EnumValue = Enum.ToObject(ili.PropertyInfo.PropertyType, ile.EnumValue.Value) as Enum;
                            }
                        }
                        catch (Exception ex) { ThirdParty.Logger.Logger.Log.Debug(ex); }
                    }
                }
            }
        }

        #endregion
    }
}

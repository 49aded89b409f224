/*
 * Computes an area-weighted curve number for each chosen catchment glyph by overlaying a soil
 * layer, a land-use layer and the catchment outlines. The window passes user actions to
 * CalculateCNViewModel. The user picks layers and fields, and each distinct field value becomes a
 * Mapping row. Soil rows are assigned soil group letters, and land-use rows are assigned a code
 * from a lookup sheet read from CNValues.xls. Mappings can be saved to or restored from a file,
 * with a null entry between the soil rows and the land-use rows. On update, the view model
 * intersects the three layers into shapefiles in a new temporary folder, averages lookup values
 * per piece, weights them by area and writes the rounded result into each glyph's CN property.
 */
using VALRENO;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.GIS;
using VO3.Properties;
using System.Data;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using VO3.Windows.PropertyEditor;
using System.Runtime.Serialization;
using ZedGraph;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.SWMM.Hydrology;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;
using System.Windows.Controls;
using Excel;
using LicenseManager;

namespace VO3.GIS
{
    public partial class CalculateCN : Window
    {

        /// <summary>
        /// Created in the constructor and also used as DataContext, so the bindings and the click
        /// handlers work on one instance.
        /// </summary>
        private CalculateCNViewModel _viewModel;


        #region Constructors

        #endregion


        #region Event Handlers

        public CalculateCN()
        {
            // Set before InitializeComponent so the markup's bindings find the view model from the
            // start.
            this.DataContext = _viewModel = new CalculateCNViewModel();
            InitializeComponent();
        }

        private void bnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty Error string blocks the update and is shown after the standard prefix
            // message.
            string error = _viewModel.Error;
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(VO3.Properties.Resources.BO_E_FIXERRORS + error, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Counts only glyphs whose CN was written; failures inside the calculation are logged
            // there and give 0 or a partial count.
            int result = _viewModel.UpdateCnValues();
            if (result == 0)
            {
                MessageBox.Show(VO3.Properties.Resources.CALCULATECN_E_ASSIGNVALUES, this.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            else
            {
                MessageBox.Show(string.Format(VO3.Properties.Resources.CALCULATECN_I_ASSIGNVALUES, result), this.Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            }
        }

        private void bnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var form = new System.Windows.Forms.SaveFileDialog();
                var mapping = new List<Mapping>();
                // With "cn" substituted, both the label and the pattern become *.mapcn.
                form.Filter = string.Format("Mapping Files (*.map{0})|*.map{0}", "cn");
                form.ShowDialog();
                // A cancelled dialog leaves FileName empty, so nothing is written.
                if (!string.IsNullOrWhiteSpace(form.FileName))
                {
                    foreach (var item in _viewModel.SoilMapping)
                    {
                        mapping.Add(item);
                    }
                    // The null entry separates soil rows from land-use rows; import relies on it
                    // to send each entry back to the right list.
                    mapping.Add(null);
                    foreach (var item in _viewModel.LandUseMapping)
                    {
                        mapping.Add(item);
                    }
                    VALRENO.Functions.SaveObject<ObservableCollection<Mapping>>(form.FileName, mapping, new List<Type>() { typeof(Mapping), typeof(List<Mapping>) });
                }
            }
            catch (Exception ex)
            {
                // Errors such as a failed write are logged and shown rather than propagated.
                ThirdParty.Logger.Logger.Log.Debug(ex);
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void bnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var form = new System.Windows.Forms.OpenFileDialog();
                form.Filter = string.Format("Mapping Files (*.map{0})|*.map{0}", "cn");
                form.ShowDialog();
                if (!string.IsNullOrWhiteSpace(form.FileName))
                {
                    // The file is read as one flat list: entries before the null separator are
                    // soil rows, entries after it are land-use rows.
                    var mapping = VALRENO.Functions.OpenObject<List<Mapping>>(form.FileName, new List<Type>() { typeof(Mapping), typeof(List<Mapping>) });
                    var soils = new Dictionary<string, Mapping>();
                    var lands = new Dictionary<string, Mapping>();
                    // Keyed by Field, so a duplicate field value would make Add throw and end the
                    // import through the catch below.
                    foreach (var item in _viewModel.SoilMapping)
                    {
                        soils.Add(item.Field, item);
                    }
                    foreach (var item in _viewModel.LandUseMapping)
                    {
                        lands.Add(item.Field, item);
                    }
                    bool soil = true;
                    foreach (var item in mapping)
                    {
                        // Once the separator is reached, every later entry counts as land use.
                        if (item == null)
                        {
                            soil = false;
                        }
                        // Entries with no value are skipped, so they never clear a value already
                        // set; fields not present in the current layers are ignored.
                        if (item != null && !string.IsNullOrWhiteSpace(item.Value))
                        {
                            if (soil)
                            {
                                if (soils.ContainsKey(item.Field))
                                {
                                    soils[item.Field].Value = item.Value;
                                }
                            }
                            else
                            {
                                if (lands.ContainsKey(item.Field))
                                {
                                    lands[item.Field].Value = item.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void bnClear_Click(object sender, RoutedEventArgs e)
        {
            // Only the assigned values are cleared; the rows stay, so the field value lists remain
            // visible.
            foreach (var item in _viewModel.SoilMapping)
            {
                item.Value = null;
            }
            foreach (var item in _viewModel.LandUseMapping)
            {
                item.Value = null;
            }
        }

        private void bnViewCNTable_Click(object sender, RoutedEventArgs e)
        {
            // The editor works on the same DataTable instance that UpdateCnValues reads, so edits
            // made here affect later calculations.
            var form = new DataTableEditor(_viewModel.CnLookupTable, "CN Lookup - These values are temporary for the current session", false) { Owner = this, Height = 800, Width = 600 };
            form.ShowDialog();
        }

        #endregion
    }

    /// <summary>
    /// Holds the layer and field choices, the two value mappings and the CN lookup sheets. Changing
    /// a layer, field or sheet rebuilds the matching mapping list, and UpdateCnValues uses all of
    /// it.
    /// </summary>
    public class CalculateCNViewModel : VALRENO.Common.ViewModelBase
    {

        private GenericLayer _soilLayer = null;
        private string _soilField = null;
        private GenericLayer _landUseLayer = null;
        private string _landUseField = null;
        private ObservableCollection<Mapping> _soilMapping;
        private ObservableCollection<Mapping> _landUseMapping;
        private string _cnLookupTableName = null;
        private DataTable _cnLookupTable = null;
        /// <summary>
        /// Soil group names built from the lookup's column headers; a soil value equal to one of
        /// them is pre-assigned.
        /// </summary>
        private ObservableCollection<string> _soilTypeCollection;


        #region Binding

        public GenericLayer SoilLayer
        {
            get
            {
                return _soilLayer;
            }
            set
            {
                if (_soilLayer == value) return;
                _soilLayer = value;
                OnPropertyChanged("SoilLayer");
                // Resetting the field also empties the soil mapping through the SoilField setter,
                // so no rows from the old layer remain.
                this.SoilField = string.Empty;
            }
        }

        public string SoilField
        {
            get
            {
                return _soilField;
            }
            set
            {
                if (_soilField == value) return;
                _soilField = value;
                OnPropertyChanged("SoilField");
                // Each field change rebuilds the list, which discards values assigned for the
                // previous field.
                UpdateSoilMapping();
            }
        }

        public GenericLayer LandUseLayer
        {
            get
            {
                return _landUseLayer;
            }
            set
            {
                if (_landUseLayer == value) return;
                _landUseLayer = value;
                OnPropertyChanged("LandUseLayer");
                this.LandUseField = string.Empty;
            }
        }

        public string LandUseField
        {
            get
            {
                return _landUseField;
            }
            set
            {
                if (_landUseField == value) return;
                _landUseField = value;
                OnPropertyChanged("LandUseField");
                UpdateLandUseMapping();
            }
        }

        public ObservableCollection<Mapping> SoilMapping
        {
            // Created on first access, so bindings and loops never see null.
            get { return _soilMapping = _soilMapping ?? new ObservableCollection<Mapping>(); }
        }

        public ObservableCollection<Mapping> LandUseMapping
        {
            get { return _landUseMapping = _landUseMapping ?? new ObservableCollection<Mapping>(); }
        }

        /// <summary>
        /// One table per workbook sheet, filled by PopulateCnValues.
        /// </summary>
        public ObservableCollection<DataTable> CnLookupTableCollection { get; set; }

        public string CnLookupTableName
        {
            get
            {
                return _cnLookupTableName;
            }
            set
            {
                if (_cnLookupTableName == value) return;
                _cnLookupTableName = value;
                OnPropertyChanged("CnLookupTableName");
                // First throws when no sheet has this name, and CnLookupTableCollection must
                // already be filled; assigning the table also rebuilds the land-use mapping.
                CnLookupTable = CnLookupTableCollection.Where(t => t.TableName.Equals(value)).First();
            }
        }

        public DataTable CnLookupTable
        {
            get
            {
                return _cnLookupTable;
            }
            set
            {
                if (_cnLookupTable == value) return;
                _cnLookupTable = value;
                // Land-use defaults come from this table's Landuse and Code columns, so they are
                // rebuilt whenever the sheet changes.
                UpdateLandUseMapping();
                OnPropertyChanged("CnLookupTable");
            }
        }

        public ObservableCollection<string> SoilTypeCollection
        {
            get { return _soilTypeCollection = _soilTypeCollection ?? new ObservableCollection<string>(); }
        }

        public Scenario Scenario
        {
            get
            {
                return Scenario.ActiveScenario;
            }
        }

        public List<Glyph> SelectedGlyphs { get; set; }

        #endregion


        #region Constructors

        public CalculateCNViewModel()
        {
            // Only glyphs that have a geometry and implement IRainGauge take part; if none of
            // those is selected, every such glyph in the active scenario is used instead.
            SelectedGlyphs = Scenario.ActiveScenario.SelectedGlyphs.Where(item => item.Geometry != null).OfType<IRainGauge>().OfType<Glyph>().ToList();
            if (SelectedGlyphs.Count == 0)
            {
                SelectedGlyphs = Scenario.ActiveScenario.Glyphs.Where(item => item.Geometry != null).OfType<IRainGauge>().OfType<Glyph>().ToList();
            }

            // Loaded here so CnLookupTable and SoilTypeCollection exist before the user picks
            // layers.
            PopulateCnValues();
        }

        #endregion


        #region Functions


        private void UpdateSoilMapping()
        {
            try
            {
                // Cleared first so a missing layer or field leaves an empty list rather than stale
                // rows.
                SoilMapping.Clear();
                if (SoilLayer == null || string.IsNullOrEmpty(this.SoilField))
                {
                    return;
                }
                foreach (var item in GISFunctions.GetUniqueLayerFieldValues(SoilLayer.ArcLayer as IFeatureLayer, this.SoilField))
                {
                    var mapping = new Mapping() { Field = item };
                    // A value such as "B" or "AB" that equals a soil type name is pre-assigned;
                    // other values stay null until the user maps them.
                    if (SoilTypeCollection.IndexOf(item) >= 0)
                    {
                        mapping.Value = item;
                    }
                    SoilMapping.Add(mapping);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, which leaves whatever rows were added before the
                // error.
                Logger.Log.Debug(ex);
            }
        }

        private void UpdateLandUseMapping()
        {
            try
            {
                LandUseMapping.Clear();
                if (LandUseLayer == null || string.IsNullOrEmpty(this.LandUseField))
                {
                    return;
                }
                foreach (var item in GISFunctions.GetUniqueLayerFieldValues(LandUseLayer.ArcLayer as IFeatureLayer, this.LandUseField))
                {
                    var mapping = new Mapping() { Field = item };
                    // Pre-filling needs both columns; without them every row starts unassigned.
                    if (CnLookupTable.Columns.IndexOf("Landuse") >= 0 && CnLookupTable.Columns.IndexOf("Code") >= 0)
                    {
                        // Single quotes are doubled for the filter syntax, so Mill's becomes
                        // 'Mill''s'. The match ignores case because PopulateCnValues turns
                        // CaseSensitive off.
                        var rows = CnLookupTable.Select(string.Format("Landuse = '{0}'", (item ?? "").Replace("'", "''")));
                        if (rows != null && rows.Length > 0)
                        {
                            // When several rows share the land use, the first row's Code is used.
                            mapping.Value = (rows[0]["Code"] ?? "").ToString();
                        }
                    }
                    LandUseMapping.Add(mapping);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void PopulateCnValues()
        {
            try
            {
                // FileShare.ReadWrite lets the workbook be read while another program holds it
                // open.
                using (FileStream stream = File.Open(System.Windows.Forms.Application.StartupPath + "\\Resources\\CNValues.xls", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var reader = ExcelReaderFactory.CreateBinaryReader(stream);
                    // The first row supplies column names, so headers such as A, B, Landuse and
                    // Code can be addressed by name.
                    reader.IsFirstRowAsColumnNames = true;
                    var tables = reader.AsDataSet().Tables;
                    this.CnLookupTableCollection = new ObservableCollection<DataTable>();
                    for (int i = 0; i < tables.Count; i++)
                    {
                        var table = tables[i];
                        this.CnLookupTableCollection.Add(table);
                        // Makes Select filters, such as the Landuse and first-column lookups,
                        // ignore case.
                        table.CaseSensitive = false;
                        if (table.Columns.IndexOf("Parent") < 0)
                        {
                            // Parent and Group become expression columns whose constant value is
                            // the sheet name. When the sheet lacks them, they are placed right
                            // after the key column at ordinals 1 and 2.
                            table.Columns.Add("Parent", typeof(string), String.Format("'{0}'", table.TableName)).SetOrdinal(1);
                        }
                        if (table.Columns.IndexOf("Group") < 0)
                        {
                            table.Columns.Add("Group", typeof(string), String.Format("'{0}'", table.TableName)).SetOrdinal(2);
                        }
                        // UpdateCnValues finds rows by this first column using the code mapped to
                        // a land use. Setting the key throws if the column holds duplicates, which
                        // ends loading through the catch.
                        table.PrimaryKey = new DataColumn[] { table.Columns[0] };
                        // Lower-case "a" is accepted as a fallback. With neither name present,
                        // loading stops at this sheet and later sheets are skipped.
                        int countA = table.Columns.IndexOf("A");
                        if (countA < 0)
                        {
                            countA = table.Columns.IndexOf("a");
                        }
                        if (countA < 0)
                        {
                            throw new Exception("Can't find CN values for soil group A. ");
                        }
                        // Every column before soil group A is made read-only, which includes
                        // Parent and Group when A comes after them; the CN columns stay editable.
                        foreach (var item in table.Columns.OfType<DataColumn>().Take(countA))
                        {
                            item.ReadOnly = true;
                        }

                    }

                    // Picks the sheet named IXRARIX unless it is the first sheet, in which case
                    // tables[0] is used anyway. Otherwise it defaults to the first sheet.
                    this.CnLookupTable = tables.IndexOf("IXRARIX") > 0 ? tables["IXRARIX"] : tables[0];
                    this.CnLookupTableName = CnLookupTable.TableName;
                    
                    // Holds the previous header so that two-letter groups can be formed.
                    var parent = string.Empty;
                    SoilTypeCollection.Clear();
                    int startingCount = CnLookupTable.Columns.IndexOf("A");
                    // Each header from column A onward is added, preceded by its pairing with the
                    // previous header, so headers A, B, C give A, AB, B, BC, C. The loop stops at
                    // a column named Parent if one follows, otherwise at the last column. An index
                    // of -1 makes Skip start at the first column.
                    foreach (DataColumn column in CnLookupTable.Columns.OfType<DataColumn>().Skip(startingCount))
                    {
                        if (column.ColumnName.Equals("Parent"))
                        {
                            break;
                        }
                        if (!string.IsNullOrWhiteSpace(parent))
                        {
                            SoilTypeCollection.Add(parent + column.ColumnName);
                        }
                        SoilTypeCollection.Add(column.ColumnName);
                        parent = column.ColumnName;
                    }

                    stream.Close();
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. CnLookupTable may then stay null, and later rebuilds
                // and updates fail inside their own catches.
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Reads the CN stored on each supported glyph type; -99 marks a type with no CN.
        /// </summary>
        private decimal GetGlyphCn(Glyph glyph)
        {
            decimal oldValue = -99;
            if (glyph is StandHyd)
            {
                oldValue = (glyph as StandHyd).LossMethod.Cn;
            }
            else if (glyph is NasHyd)
            {
                oldValue = (glyph as NasHyd).Cn;
            }
            else if (glyph is WilHyd)
            {
                oldValue = (glyph as WilHyd).Cn;
            }
            else if (glyph is ScsHyd)
            {
                oldValue = (glyph as ScsHyd).Cn;
            }
            else if (glyph is Subcatchment)
            {
                // Subcatchment stores CN as a double, unlike the decimal Cn of the other types.
                oldValue = (decimal)(glyph as Subcatchment).CN;
            }
            return oldValue;
        }

        /// <summary>
        /// Writes into the same property GetGlyphCn reads. A false return means the glyph type has
        /// no CN, and UpdateCnValues then leaves it out of its count.
        /// </summary>
        private bool SetGlyphCn(Glyph glyph, double cn)
        {
            bool success = true;
            if (glyph is StandHyd)
            {
                (glyph as StandHyd).LossMethod.Cn = Convert.ToDecimal(cn);
            }
            else if (glyph is NasHyd)
            {
                (glyph as NasHyd).Cn = Convert.ToDecimal(cn);
            }
            else if (glyph is WilHyd)
            {
                (glyph as WilHyd).Cn = Convert.ToDecimal(cn);
            }
            else if (glyph is ScsHyd)
            {
                (glyph as ScsHyd).Cn = Convert.ToDecimal(cn);
            }
            else if (glyph is Subcatchment)
            {
                (glyph as Subcatchment).CN = cn;
            }
            else
            {
                success = false;
            }
            return success;
        }

        public int UpdateCnValues()
        {
            GISFunctions.ShowGeoprocessingStatusDialog();

            int countUpdated = 0;

            try
            {
                var soil = SoilLayer.ArcLayer as IFeatureLayer;
                var landuse = LandUseLayer.ArcLayer as IFeatureLayer;

                // A new GUID per run gives each calculation its own folder, so these shapefiles
                // never collide with an earlier run's.
                string outputFolder = VALRENO.Functions.GetTempFolder() + Guid.NewGuid().ToString();
                // Field positions in the source classes; they are shifted later to find the same
                // fields in the combined output.
                int soilField = soil.FeatureClass.Fields.FindField(this.SoilField);
                int landUseField = landuse.FeatureClass.Fields.FindField(this.LandUseField);

                if (!Directory.Exists(outputFolder))
                {
                    Directory.CreateDirectory(outputFolder);
                }

                // The first selected glyph supplies the spatial reference. With no glyphs,
                // FirstOrDefault yields null and the run ends in the catch with 0.
                var sr = SelectedGlyphs.FirstOrDefault().Geometry.SpatialReference;
                GISFunctions.CreateFeatureClass(outputFolder, "catchments", esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", sr);
                var subcatchments = GISFunctions.LoadEsriLayer(outputFolder + "\\catchments.shp") as IFeatureLayer;
                // GlyphId links each intersected piece back to the glyph it came from.
                subcatchments.FeatureClass.AddField(GISFunctions.CreateField("GlyphId", "GlyphId", esriFieldType.esriFieldTypeString));
                int glyphIdField = subcatchments.FeatureClass.Fields.FindField("GlyphId");

                using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    // A buffered insert cursor: features reach the file at Flush, and ComReleaser
                    // releases the cursor when the block ends.
                    IFeatureCursor cursor = subcatchments.FeatureClass.Insert(true);
                    comReleaser.ManageLifetime(cursor);

                    foreach (var item in SelectedGlyphs)
                    {
                        IFeatureBuffer featureBuffer = subcatchments.FeatureClass.CreateFeatureBuffer();
                        // Cloned so that projecting and simplifying never change the glyph's own
                        // geometry; a non-polygon geometry fails the IPolygon cast and ends the
                        // run.
                        var geometry = (item.Geometry as ESRI.ArcGIS.esriSystem.IClone).Clone() as IGeometry;
                        // Projected to the shared reference and then simplified, so each polygon
                        // is topologically valid for the intersections.
                        geometry.Project(sr);
                        (geometry as IPolygon).SimplifyPreserveFromTo();
                        featureBuffer.Shape = geometry;
                        featureBuffer.set_Value(glyphIdField, item.Id.ToString());
                        cursor.InsertFeature(featureBuffer);
                    }

                    cursor.Flush();
                }

                // Soil and land use are intersected first, then the result is cut by the
                // catchments, so each piece in combined.shp carries one soil value, one land-use
                // value and one GlyphId. A failed intersection skips all updates and returns 0.
                if (GISFunctions.Intersect(soil, landuse, outputFolder + "\\intersected.shp"))
                {
                    if (GISFunctions.Intersect(GISFunctions.LoadEsriLayer(outputFolder + "\\intersected.shp"), subcatchments, outputFolder + "\\combined.shp"))
                    {
                        var layer = GISFunctions.LoadEsriLayer(outputFolder + "\\combined.shp") as IFeatureLayer;
                        // These offsets assume the field order produced by the two intersections.
                        // With a soil class of 5 fields and a land-use class of 4, a soil field at
                        // 3 moves to 5, a land-use field at 2 moves to 2+5+1=8, and a GlyphId at 2
                        // moves to 2+5+4=11.
                        soilField += 2;
                        landUseField += (soil.FeatureClass.Fields.FieldCount + 1);
                        glyphIdField += (soil.FeatureClass.Fields.FieldCount + landuse.FeatureClass.Fields.FieldCount);

                        // Maps each soil value to its group string, such as "AB"; unassigned
                        // values are left out, so their pieces are ignored.
                        Dictionary<string, string> soilMap = new Dictionary<string, string>();
                        foreach (var item in SoilMapping)
                        {
                            if (item.Value != null)
                            {
                                soilMap.Add(item.Field, item.Value.ToString());
                            }
                        }

                        string idField = CnLookupTable.Columns[0].ColumnName;
                        // Maps each land-use value to the lookup row whose first column equals its
                        // assigned code; codes with no matching row are left out too.
                        Dictionary<string, DataRow> landUseMap = new Dictionary<string, DataRow>();
                        foreach (var item in LandUseMapping)
                        {
                            if (item.Value != null)
                            {
                                var rows = CnLookupTable.Select(string.Format("{1} = '{0}'", item.Value.Replace("'", "''"), idField));
                                var row = rows.FirstOrDefault();
                                if (row != null)
                                {
                                    landUseMap.Add(item.Field, row);
                                }
                            }
                        }

                        foreach (var item in SelectedGlyphs)
                        {
                            double glyphArea = 0;
                            double glyphCN = 0;
                            // Selects the pieces of this glyph by the GlyphId written above.
                            foreach (IFeature feature in GISFunctions.GetFeatures(layer.FeatureClass, string.Format("GlyphId = '{0}'", item.Id.ToString()), false))
                            {
                                var soilType = (feature.get_Value(soilField) ?? "").ToString();
                                var landUseType = (feature.get_Value(landUseField) ?? "").ToString();
                                if (soilMap.ContainsKey(soilType) && landUseMap.ContainsKey(landUseType))
                                {
                                    var soilEntry = soilMap[soilType];
                                    double count = 0;
                                    double cnSum = 0;
                                    // Each letter of the soil group names a lookup column, and
                                    // those values are averaged, skipping empty cells. For group
                                    // AB with A=61 and B=75 the piece gets (61+75)/2=68. A letter
                                    // with no such column throws and ends the whole run.
                                    foreach (char c in soilEntry)
                                    {
                                        var landValue = landUseMap[landUseType][c.ToString()];
                                        if (landValue != System.DBNull.Value)
                                        {
                                            cnSum += Convert.ToDouble(landValue);
                                            count++;
                                        }
                                    }
                                    if (count > 0)
                                    {
                                        // The piece adds its average CN weighted by its absolute
                                        // area.
                                        var featureArea = Math.Abs((feature.Shape as IArea).Area);
                                        glyphArea += featureArea;
                                        glyphCN += ((cnSum * featureArea) / count);
                                    }
                                }
                            }

                            // Glyphs with no mapped piece keep their old CN and are not counted.
                            if (glyphArea != 0)
                            {
                                var oldValue = GetGlyphCn(item);
                                // Area-weighted mean rounded to a whole number: 30 units at 68 and
                                // 70 at 80 give (2040+5600)/100=76.4, so 76. Math.Round rounds
                                // halves to even, so 76.5 also gives 76.
                                double cn = Math.Round(glyphCN / glyphArea, 0);
                                if (SetGlyphCn(item, cn))
                                {
                                    ++countUpdated;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; glyphs already updated keep their new CN, and the count
                // so far is returned.
                Logger.Log.Debug(ex);
            }

            return countUpdated;
        }

        #endregion


        #region IDataErrorInfo

        /// <summary>
        /// Validation for IDataErrorInfo: a null or empty name checks all four choices, while a
        /// property name checks only that property. Each message ends in a newline, and an empty
        /// string means valid.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (string.IsNullOrEmpty(columnName) || columnName == "SoilLayer")
                {
                    if (this.SoilLayer == null)
                    {
                        result += VO3.Properties.Resources.CALCULATECN_E_SOILLAYER + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "SoilField")
                {
                    if (string.IsNullOrWhiteSpace(this.SoilField))
                    {
                        result += VO3.Properties.Resources.CALCULATECN_E_SOILFIELD + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "LandUseLayer")
                {
                    if (this.LandUseLayer == null)
                    {
                        result += VO3.Properties.Resources.CALCULATECN_E_LANDUSELAYER + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "LandUseField")
                {
                    if (string.IsNullOrWhiteSpace(this.LandUseField))
                    {
                        result += VO3.Properties.Resources.CALCULATECN_E_LANDUSEFIELD + Environment.NewLine;
                    }
                }
                return result;
            }
        }

        #endregion

    }

    /// <summary>
    /// One row of a value mapping: a distinct layer value in Field and the soil group or land-use
    /// code assigned to it in Value, with null meaning unassigned.
    /// </summary>
    [DataContract]
    public class Mapping : VALRENO.VALRENOObject
    {

        /// <summary>
        /// Serialized through this field because Value has no DataMember; the serializer sets the
        /// field directly, so no change notification is raised while loading.
        /// </summary>
        [DataMember]
        private string _value = null;

       
        #region Binding

        [DataMember]
        public string Field { get; set; }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Notifies bindings only when the value actually changes.
                if (_value == value) return;
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        #endregion
    }

}

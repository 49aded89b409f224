/*
 * Holds the Otthymo-specific settings of a scenario: its unit of measure, the storms imported
 * beside the standard design-storm package, calibration lists, license-driven limits and the
 * element types it offers. The nullable _unit drives four conversion factors that result summaries
 * read when formatting output. Changing Unit runs a conversion over the scenario before the new
 * value is stored. Imported storms are built lazily from the rain gauges' input files on first
 * read. GenerateVO3RainGauges rebuilds the rain gauges from the project's rain groups and then
 * points every hydrograph at one of them by its storm index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Geodatabase;
using System.ComponentModel;
using VO3.BusinessObjects.Otthymo.DesignStorms;
using VO3.BusinessObjects.Schema;
using GIS.BusinessObjects;

namespace VO3.BusinessObjects.Otthymo
{
    [DataContract]
    [DisplayName("Scenario Otthymo")]
    public class ScenarioOtthymo : Scenario
    {

        /// <summary>
        /// Nullable so an unset unit can be told apart from a chosen one: the Unit getter fills in
        /// Metric on first read, and the setter only converts when a value was already present.
        /// </summary>
        [DataMember]
        private Unit? _unit;
        [DataMember]
        private ObservableCollection<DesignStorm> _importedStorms;
        [DataMember]
        private ObservableCollection<SWMM.CalibrationData> _calibrationData;
        [DataMember]
        private ObservableCollection<SWMM.CalibrationConfig> _calibrationConfig;

        #region Properties

        [Browsable(false)]
        public float DepthConversionFactor
        {
            get
            {
                // Imperial gives 1 and every other state, including an unset _unit, gives 3.2808.
                // These factors read the field, not the Unit property, so they never default it.
                return (_unit == BusinessObjects.Unit.Imperial) ? 1 : 3.2808f;
            }
        }
        [Browsable(false)]
        public float AreaConversionFactor
        {
            get
            {
                return (_unit == BusinessObjects.Unit.Imperial) ? 1 : 2.471f;
            }
        }
        [Browsable(false)]
        public float FlowConversionFactor
        {
            get
            {
                // Cube of the depth factor: 3.2808³ ≈ 35.31 for a non-Imperial unit, 1 for
                // Imperial.
                return (_unit == BusinessObjects.Unit.Imperial) ? 1 : Convert.ToSingle(Math.Pow(DepthConversionFactor, 3));
            }
        }
        [Browsable(false)]
        public float RainfallConversionFactor
        {
            get
            {
                return (_unit == BusinessObjects.Unit.Imperial) ? 1 : 25.4f;
            }
        }

        #endregion


        #region Scenario Overriden Properties


        [Category("General")]
        [DisplayName("Unit")]
        [Description("The unit of measure.")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(5)]
        [System.Windows.Controls.WpfPropertyGrid.FrequentlyModified(false)]
        public Unit Unit
        {
            get
            {
                // Reading the unit fixes an unset value to Metric, so a later set to Imperial
                // counts as a change and triggers conversion.
                if (!_unit.HasValue) _unit = Unit.Metric;
                return _unit.Value;
            }
            set
            {
                try
                {
                    // No conversion happens when the unit was never set or is set to its current
                    // value; only a real change is recorded with SetModified and converted.
                    if (_unit.HasValue && _unit.Value != value)
                    {
                        this.SetModified(this, "Unit", _unit, value);
                        // ConvertedObjects is emptied before the conversion pass and again in the
                        // finally block, so it starts empty for the next change even when the
                        // conversion throws.
                        ConvertedObjects.Clear();
                        ChangePropertyUnit(value, this);
                    }

                    // Stored only after ChangePropertyUnit; if SetModified or the conversion
                    // throws, the catch just logs and _unit keeps its previous value.
                    _unit = value;
                    this.OnPropertyChanged("Unit");
                    foreach (Glyph glyph in this.Glyphs) glyph.UpdateLabel();
                }
                catch (Exception ex)
                {
                    ThirdParty.Logger.Logger.Log.Debug(ex);
                }
                finally
                {
                    ConvertedObjects.Clear();
                }
            }
        }


        [Browsable(false)]
        public ObservableCollection<DesignStorm> ImportedStorms
        {
            get
            {
                // Built on first read from the gauges' non-standard storms; setting null also
                // makes the next read rebuild it.
                if (_importedStorms == null)
                {
                    _importedStorms = GetUnrecognizedStorms();
                }
                return _importedStorms;
            }
            set
            {
                // SetModified receives the old and the new collection before the field is
                // replaced.
                this.SetModified(_importedStorms, value);
                _importedStorms = value;
                // The change notification uses the property name, so bindings on ImportedStorms
                // see the new collection.
                this.OnPropertyChanged("ImportedStorms");
            }
        }

        [Browsable(false)]
        public override System.Collections.Generic.IEnumerable<Enum> CloneableFieldsEnumType
        {
            get
            {
                // A new list on each read: the base fields followed by every value of
                // ScenarioCloneableFieldsOtthymo, in the order Enum.GetValues returns them.
                System.Collections.Generic.IList<Enum> fields = new System.Collections.Generic.List<Enum>(base.CloneableFieldsEnumType);
                foreach (ScenarioCloneableFieldsOtthymo field in (ScenarioCloneableFieldsOtthymo[])Enum.GetValues(typeof(ScenarioCloneableFieldsOtthymo)))
                {
                    fields.Add(field);
                }
                return fields;
            }
        }

        [Browsable(false)]
        public override InputFile DefaultInputFile
        {
            get
            {
                // ChicagoStorm.Create() is called again on every read; nothing is cached.
                return ChicagoStorm.Create();
            }
        }

        [Browsable(false)]
        public override string DeleteInputFileErrorMessage
        {
            get
            {
                return Properties.Resources.SCENARIO_E_DELETELASTSTORM;
            }
        }

        [Browsable(false)]
        public override string DeleteInputFileQuestion
        {
            get
            {
                return Properties.Resources.SCENARIO_Q_DELETESTORM;
            }
        }

        [Browsable(false)]
        public override ObservableCollection<SWMM.CalibrationData> CalibrationData
        {
            get
            {
                // Created empty on first read, so this property never returns null.
                if (_calibrationData == null)
                {
                    this._calibrationData = new ObservableCollection<SWMM.CalibrationData>();
                }
                return _calibrationData;
            }
        }

        [Browsable(false)]
        public override ObservableCollection<SWMM.CalibrationConfig> CalibrationConfig
        {
            get
            {
                if (_calibrationConfig == null)
                {
                    _calibrationConfig = new ObservableCollection<SWMM.CalibrationConfig>();
                }
                // Every read sets HasFlowGauge on the glyph of each configuration that lacks it;
                // configurations with no glyph are skipped. ToList copies the filtered set first,
                // so the query is not re-run while the loop changes the flag it filters on.
                foreach (SWMM.CalibrationConfig config in _calibrationConfig.Where(config => config.Glyph != null && !config.Glyph.HasFlowGauge).ToList())
                {
                    if (!config.Glyph.HasFlowGauge)
                    {
                        config.Glyph.HasFlowGauge = true;
                    }
                }
                return _calibrationConfig;
            }
        }

        [Browsable(false)]
        public override int MaxObjects
        {
            get
            {
                // Without a license service the scenario allows no objects.
                if (VHPermission.Singleton.LicenseService == null) return 0;
                return (int)VHPermission.Singleton.LicenseService.GetPermission(VHPermission.ObjectsOtthymo);
            }
        }

        [Browsable(false)]
        public override bool HasGIS
        {
            get
            {
                // GIS needs a license service, the EnabledGISOtthymo permission and the base
                // class's own condition.
                return VHPermission.Singleton.LicenseService != null && VHPermission.Singleton.LicenseService.HasPermission(VHPermission.EnabledGISOtthymo)
                    && base.HasGIS;
            }
        }

        public override ScenarioType ScenarioType
        {
            get
            {
                // Computed once and cached in _type. While no license service exists it stays
                // Undefined and is retried on the next read. Having both ArcLicensed and
                // EnabledGISOtthymo gives GISAndTreeview, otherwise Treeview. Setting Undefined
                // makes the next read recompute it.
                if (_type == ScenarioType.Undefined && VHPermission.Singleton.LicenseService != null)
                {
                    _type = (VHPermission.Singleton.LicenseService.HasPermission(VHPermission.ArcLicensed)
                        && VHPermission.Singleton.LicenseService.HasPermission(VHPermission.EnabledGISOtthymo))
                        ? ScenarioType.GISAndTreeview : ScenarioType.Treeview;
                }
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        #endregion

        #region Constructors

        public ScenarioOtthymo(Project project)
            : base(project)
        {
        }

        #endregion

        /// <summary>
        /// Returns a new array of this scenario's element types, from the rain gauge through
        /// hydrograph, operation, routing, utility and LID types to Glyph.
        /// </summary>
        public override IEnumerable<Type> GetCommandTypes()
        {
            return new[]
            {
                typeof (Common.Raingauge), typeof (HydroGraph.NasHyd), typeof (HydroGraph.ScsHyd),
                typeof (HydroGraph.StandHyd), typeof (HydroGraph.WilHyd), typeof (Operation.AddHyd), typeof (Operation.Junction), typeof (Operation.DivertHyd), typeof (Operation.DuHyd),
                typeof (Operation.ShiftHyd), typeof (Route.RouteChannel), typeof (Route.CompoundChannel), typeof (Route.MuskingumCunge), typeof (Route.RoutePipe),
                typeof (Route.RouteReservoir), typeof (Utility.ReadHyd), typeof (Utility.StoreHyd), typeof (LID.SoakawayPit), typeof (LID.Chamber.Chamber),
                typeof(LID.Pavement), typeof(LID.RainGarden), typeof(LID.GreenRoof), typeof(LID.Bioretention), typeof(LID.EnhancedSwale), typeof(LID.Filter),
                typeof(Glyph)
            };
        }

        /// <summary>
        /// Each gauge loses all its input files and gets one Chicago storm built for that gauge,
        /// added with id 1.
        /// </summary>
        public override void ResetRaingauges()
        {
            foreach (var raingauge in this.RainGauges)
            {
                raingauge.InputFiles.Clear();
                raingauge.AddInputFile(ChicagoStorm.Create(raingauge), this, 1);
            }
        }


        /// <summary>
        /// Removes from the project every run group among this scenario's runs; ToList takes a
        /// fixed snapshot before any removal.
        /// </summary>
        public override void Delete()
        {
            foreach (Data.RunGroup runGroup in this.ScenarioRuns.OfType<Data.RunGroup>().ToList())
            {
                this.Project.RunGroups.Remove(runGroup);
            }
        }



        /// <summary>
        /// Separate out the storms which have a name the same as one in the design storm folder
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<DesignStorm> GetUnrecognizedStorms()
        {
            ObservableCollection<DesignStorm> importedStorms = new ObservableCollection<DesignStorm>();
            ICollection<DesignStorm> seenStorms = new System.Collections.ObjectModel.Collection<DesignStorm>();
            // First collects every design storm in the standard package, at any folder depth.
            foreach (var content in DesignStorm.StandardPackage)
            {
                FlattenStormFolder(content, ref seenStorms);
            }
            foreach (var raingauge in this.RainGauges)
            {
                foreach (var file in raingauge.InputFiles)
                {
                    // Chicago storms are left out even when their name is not in the package.
                    if (file is DesignStorm && !(file is ChicagoStorm))
                    {
                        // Matching is by exact, case-sensitive Name. A storm outside the package
                        // that sits on two gauges yields two clones. A clone is added, not the
                        // gauge's own input file object.
                        if (!seenStorms.Select(storm => storm.Name).Contains(file.Name))
                        {
                            importedStorms.Add(file.Clone() as DesignStorm);
                        }
                    }
                }
            }
            return importedStorms;
        }

        /// <summary>
        /// Recursive walk: a DesignStorm is added and not searched further, a Folder has each item
        /// walked, and any other object is ignored. The ref parameter lets a null collection be
        /// replaced by a new one that the caller then sees.
        /// </summary>
        private void FlattenStormFolder(Object content, ref ICollection<DesignStorm> collection)
        {
            if (collection == null)
            {
                collection = new System.Collections.ObjectModel.Collection<DesignStorm>();
            }
            if (content is DesignStorm)
            {
                collection.Add((DesignStorm)content);
                return;
            }
            if (content is Folder)
            {
                foreach (var item in ((Folder)content).Content)
                {
                    FlattenStormFolder(item, ref collection);
                }
            }
        }

        public void ImportStormFiles(string[] fileNames)
        {
            try
            {
                // Adding goes through ImportedStorms, so the list is first built from the gauges
                // if it was not yet.
                foreach (DesignStorm storm in DesignStorm.ReadStormFiles(fileNames))
                {
                    this.ImportedStorms.Add(storm);
                }
            }
            catch (Exception ex)
            {
                // On any exception the user sees an error message and the error is logged; storms
                // added before the exception stay in the list.
                System.Windows.MessageBox.Show(Properties.Resources.DESIGNSTORMEDIT_E_IMPORTFILE);
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Generate Vo3 raingauges based on the raingroups in the project. Count of raingauges is equal to the max storm counts per raingroup
        /// </summary>
        public void GenerateVO3RainGauges()
        {
            // With no rain groups the existing gauges are kept untouched.
            if (this.Project.RainGroups.Count == 0) return;
            // remove all raingauges
            this.RainGauges.Clear();

            // One gauge per storm position: groups with 3 and 1 storms give 3 gauges.
            int raingaugescount = this.Project.RainGroups.Max(rg => rg.Storms.Count);
            // All groups are empty here: the gauges were already cleared above, and the
            // hydrographs keep their earlier RainGauge.
            if (raingaugescount <= 0) return;

            for (int raingaugeIndex = 0; raingaugeIndex < raingaugescount; raingaugeIndex++)
            {
                RainGauge vo3Raingauge = RainGauge.Create(false);
                vo3Raingauge.Name = string.Format("Rain Gauge - {0}", (raingaugeIndex + 1));
                vo3Raingauge.Description = vo3Raingauge.Name;
                // File ids restart at 1 for each gauge and count one per rain group.
                int fileId = 1;
                foreach (Data.RainGroup item in this.Project.RainGroups)
                {
                    Data.Storm storm = null;
                    // A group with too few storms borrows the storm at this index from the first
                    // group that has one. Such a group always exists because the count is the
                    // maximum. With groups A (3 storms) and B (1 storm), gauge 2 gets A's second
                    // storm twice, as files 1 and 2.
                    if (raingaugeIndex < item.Storms.Count)
                    {
                        storm = item.Storms[raingaugeIndex];
                    }
                    else
                    {
                        // if the storm for the current raingauge index is not defined for this raingroup, use an alternative one 
                        storm = this.Project.RainGroups.Where(item2 => item2.Storms.Count > raingaugeIndex).First().Storms[raingaugeIndex];
                    }
                    vo3Raingauge.AddInputFile((storm as Data.StormOtthymo).ToVO3InputFile(vo3Raingauge), this, fileId++);
                }
                this.RainGauges.Add(vo3Raingauge);
            }

            // assign vo3 raingauges to the hydrographs
            foreach (HydroGraph.HydroGraph hydrograph in this.Glyphs.OfType<HydroGraph.HydroGraph>())
            {
                // StormIndex is 1-based: StormIndex 2 maps to RainGauges[1], named Rain Gauge - 2,
                // because the gauges were just added in order. 0 or a value above the gauge count
                // falls back to the first gauge.
                int stormIndex = hydrograph.StormIndex - 1;
                if (stormIndex >= 0 && stormIndex < raingaugescount)
                {
                    hydrograph.RainGauge = RainGauges[stormIndex];
                }
                else
                {
                    hydrograph.RainGauge = this.RainGauges.First();
                }

            }

        }
    }
}

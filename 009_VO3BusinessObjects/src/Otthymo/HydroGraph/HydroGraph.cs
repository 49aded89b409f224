/*
 * Models a hydrograph glyph that connects downstream through its first child glyph (the outlet).
 * It carries a time step, a rainfall series, a rain-gauge choice with a storm index, and
 * water-quality land-use groups. The rain gauge is persisted by id and resolved lazily against the
 * scenario's gauge list. The indexer builds the property-grid error text from the base checks plus
 * time-step, land-use percentage and land-use area checks. CalculateLandUseImpact reads a
 * simulation run's water-quality land uses and stores percentage-weighted TSS and TP totals on
 * this glyph.
 */
namespace VO3.BusinessObjects.Otthymo.HydroGraph
{
    using VALRENO.Common.Metadata;
    using global::GIS.BusinessObjects.Attributes;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using System.Xml.Serialization;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.Data;
    using VO3.BusinessObjects.Interfaces;
    using VO3.BusinessObjects.Metadata;
    using VO3.BusinessObjects.Properties;
    using VO3.BusinessObjects.Schema;

    [XmlRoot("VO3.BusinessObject.Glyph.Otthymo.HydroGraph.HydroGraph")]
    [DataContract, KnownType(typeof(RainGauge))]
    [ShapeType(global::GIS.BusinessObjects.ShapeTypes.Polygons)]
    [GlyphGroup(GlyphGroupType.Hydrographs)]
    public class HydroGraph : Glyph, IRainGauge
    {
        /// <summary>
        /// The initializer gives 10, but the constructor sets DT to 5 right after.
        /// </summary>
        [DataMember]
        private int _dt = 10;

        //needed here for backward compatibility
        [DataMember]
        private ObservableCollection<RainFall> _rain;

        //Rain gauge data
        [DataMember]
        private Guid _rainGaugeId;
        /// <summary>
        /// The cached gauge is not serialized; only _rainGaugeId persists, and the RainGauge getter
        /// rebuilds the cache from it.
        /// </summary>
        private RainGauge _rainGauge;
        /// <summary>
        /// TSS and TP hold results written by CalculateLandUseImpact.
        /// </summary>
        [DataMember]
        private decimal _tss;
        [DataMember]
        private decimal _tp;

        /// <summary>
        /// An unset value of 0 is read back as 1 by StormIndex.
        /// </summary>
        [DataMember]
        private int _stormIndex;

        public HydroGraph()
        {
            // The assignment goes through the DT setter, so a new hydrograph starts at 5 minutes
            // and the assignment is reported through SetModified and OnPropertyChanged.
            DT = 5;
        }

        protected override bool ValidateParentLink(Glyph childGlyph)
        {
			// hydrographs cannot be parent to another glyph, not even to a node
            return false;
        }

       [Category("General")]
       [DisplayName("OUTLET")]
       [PropertyOrder(5)]
       [MergableProperty(false)]
       [IgnoreDataMember]
        [Description("The NHYD of the outlet node")]
        public virtual string Outlet
        {
            get
            {
                // The value is null while no child glyph is connected.
                return OutletNode == null ? null : OutletNode.NHYD;
            }

            set
            {
                // The current outlet and the requested NHYD are handed to the shared connect
                // helper, which is what changes ChildGlyphs.
                ConnectGlyphChildViaProperty<Glyph>(OutletNode, value, "Outlet");
            }
        }

        [Browsable(false)]
        public Glyph OutletNode
        {
            get
            {
                // Only the first child counts as the outlet; the result is null when there are no
                // children.
                return ChildGlyphs.FirstOrDefault();
            }
        }

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // originalGlyph is always passed to the base as null, whatever the caller supplied.
            base.AddChildGlyph(childGlyph, null);
            // Outlet is derived from ChildGlyphs, so it is re-announced after every add and delete
            // for bound views to refresh.
            OnPropertyChanged("Outlet");
        }

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            base.DeleteChildGlyph(childGlyph);
            OnPropertyChanged("Outlet");
        }

        [Category("Parameter")]
        [DisplayName("DT [min]")]
        [PropertyOrder(10)]
        [ShowInAttributeTable]
        [NumberRange(0, 1000, 0)]
        [Description("Time Step")]
        public virtual int DT
        {
            get
            {
                return _dt;
            }

            set
            {
                // There is no equality check, so every assignment, even of the same value, goes
                // through SetModified and raises DT.
                SetModified(this, "DT", _dt, value);
                _dt = value;
                OnPropertyChanged("DT");
            }
        }

        [Category("Parameter")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [DisplayName("RAIN")]
        [PropertyOrder(98)]
        [Description("Rainfall")]
        [CollectionEditor("Rainfall Editor", 20)]
        public virtual ObservableCollection<RainFall> Rain
        {
            get
            {
                // The collection is created lazily, so Rain never returns null, even after null is
                // assigned.
                if (_rain == null)
                {
                    _rain = new ObservableCollection<RainFall>();
                }
                return _rain;
            }

            set
            {
                SetModified(_rain, value);
                _rain = value;
                OnPropertyChanged("Rain");
            }
        }

        [Category("Parameter")]
        [DisplayName("RAINGAUGE")]
        [PropertyOrder(50)]
        [PropertyUnits(false)]
        [Description("RainGauge")]
        [ComboBoxEdit("RainGauges", false)]
        [Browsable(false)]
        public RainGauge RainGauge
        {
            get
            {
                // Without a scenario the cached gauge is returned as is, possibly null.
                if (Scenario != null)
                {
                    // The gauge is re-resolved when nothing is cached, when the cached gauge's id
                    // differs from the stored id, or when it has been removed from the scenario's
                    // list.
                    if (_rainGauge == null || _rainGauge.Id != _rainGaugeId || Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                    {
                        _rainGauge = null;
                        foreach (RainGauge rainGauge in Scenario.RainGauges)
                        {
                            if (rainGauge.Id == _rainGaugeId)
                            {
                                _rainGauge = rainGauge;
                                _rainGaugeId = _rainGauge.Id;
                                break;
                            }
                        }

                        // If no gauge has the stored id, the first gauge is used (null for an
                        // empty list), but _rainGaugeId is left unchanged, so later reads repeat
                        // the lookup until that id appears or a gauge is assigned.
                        if (_rainGauge == null)
                        {
                            _rainGauge = Scenario.RainGauges.FirstOrDefault();
                        }
                    }
                }

                return _rainGauge;
            }

            set
            {
                if (value == _rainGauge)
                {
                    return;
                }

                // Assigning null changes nothing except raising the notification: the previous
                // gauge and id remain.
                if (value != null)
                {
                    SetModified(this, "RainGauge", _rainGauge, value);
                    _rainGauge = value;
                    _rainGaugeId = _rainGauge.Id;
                }

                OnPropertyChanged("RainGauge");
            }
        }

        [Category("Parameter")]
        [DisplayName("STORM INDEX")]
        [PropertyOrder(50)]
        [Description("The storm index of the storm to use with the raingauge group")]
        [NumberRange(1, 1000000, 0)]
        [ShowInAttributeTable]
        public virtual int StormIndex
        {
            get
            {
                // A field value of 0 is reported and written back as 1, the NumberRange minimum.
                if (_stormIndex == 0) _stormIndex = 1;
                return _stormIndex;
            }

            set
            {
                if (_stormIndex == value)
                {
                    return;
                }

                SetModified(this, "StormIndex", _stormIndex, value);
                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }

        [Category("Water Quality")]
        [DisplayName("LandUse")]
        [PropertyOrder(24)]
        [Description("Water Quality LandUse Group.")]
        [OtthymoWaterQualityEditor]
        [Browsable(false)]
        public virtual ObservableCollection<LandUseGroup> LandUseGroup
        {
            get
            {
                // The collection is created lazily, so the getter never returns null.
                if (_waterquality == null)
                {
                    _waterquality = new ObservableCollection<LandUseGroup>();
                }

                return _waterquality;
            }

            set
            {
                if (_waterquality == value)
                {
                    return;
                }

                SetModified(this, "LandUseGroup", _waterquality, value);
                _waterquality = value;
                OnPropertyChanged("LandUseGroup");
            }
        }


        [Browsable(false)]
        public virtual decimal TotalArea
        {
            get
            {
                // The result is the sum of the group areas, rounded with midpoint away from zero,
                // and 0 when there are no groups.
                return MathExtensions.Round(LandUseGroup.Sum(a => a.Area), System.MidpointRounding.AwayFromZero);
            }
        }

        [Browsable(false)]
        public virtual decimal TSS
        {
            get
            {
                return _tss;
            }

            set
            {
                if (_tss == value)
                {
                    return;
                }

                SetModified(this, "TSS", _tss, value);
                _tss = value;
                OnPropertyChanged("TSS");
            }
        }

        [Browsable(false)]
        public virtual decimal TP
        {
            get
            {
                return _tp;
            }

            set
            {
                if (_tp == value)
                {
                    return;
                }

                SetModified(this, "TP", _tp, value);
                _tp = value;
                OnPropertyChanged("TP");
            }
        }

        public override Glyph ConvertTo(Type type)
        {
            // If the base conversion yields another type, nothing is copied. Otherwise only these
            // four fields are copied, and _rain is shared by reference rather than duplicated.
            HydroGraph node = base.ConvertTo(type) as HydroGraph;

            if (node != null)
            {
                node._dt = _dt;
                node._stormIndex = _stormIndex;
                node._rainGaugeId = _rainGaugeId;
                node._rain = _rain;
            }

            return node;
        }

        public override string GetWarnings(string propertyName)
        {
            string message = base.GetWarnings(propertyName);

            // The warning applies only to the whole-object check (empty property name) in a GIS
            // scenario with no geometry. Scenario is dereferenced here, so it must be set.
            if (string.IsNullOrEmpty(propertyName) && Scenario.HasGIS && Geometry == null)
            {
                message += "No geometry is assigned. Please use the Assign Geometry tool to assign a geometry." + Environment.NewLine;
            }

            return message;
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // The base may return null, so the dictionary falls back to a new one.
            Dictionary<string, bool> pB = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // The LandUseGroup row is visible only when the scenario has water quality available.
            pB.Add(GetPropertyName(() => LandUseGroup), Scenario.IsWaterQualityAvailable);

            return pB;
        }

        public override string this[string columnName]
        {
            get
            {

                string message = string.Empty;

                message += base[columnName];
                
                // The check runs only while CheckTimeStep is true, for an empty name or the column
                // name "TimeStep"; a DT of 0 or below is an error.
                if (CheckTimeStep)
                {
                    if (string.IsNullOrEmpty(columnName) || columnName == "TimeStep")
                    {
                        if (_dt <= 0)
                        {
                            message += Resources.HYDROGRAPH_E_TIMESTEP + Environment.NewLine;
                        }
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "LandUseGroup")
                {
                    // It is an error when the rounded sum of the group percentages exceeds 100.
                    if (MathExtensions.Round(LandUseGroup.Sum(p => p.Percentage), System.MidpointRounding.AwayFromZero) > 100)
                    {
                        message += Resources.VO3_E_WATERQUALITY_PERCENTAGE + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "LandUseGroup")
                {
                    if (Scenario.IsWaterQualityAvailable)
                    {
                        // It is an error when the land-use total differs from the rounded Area,
                        // except that a total of 0 is accepted. For example, with Area 12, groups
                        // of 5 and 5 (total 10) fail, no groups pass, and a total of 12 passes.
                        if (TotalArea > MathExtensions.Round(Area, System.MidpointRounding.AwayFromZero) || TotalArea > 0 && TotalArea < MathExtensions.Round(Area, System.MidpointRounding.AwayFromZero))
                        {
                            message += Environment.NewLine + Resources.VO3_E_WATERQUALITY_AREA + Name + Environment.NewLine;
                        }
                    }
                }

                // TrimEnd drops the trailing newline, so an empty string means no error.
                return message.TrimEnd();
            }
        }

        /// <summary>
        /// Area is a plain virtual property, not a data member of this class; TotalArea is compared
        /// against it.
        /// </summary>
        public virtual decimal Area { get; set; }

        [DataMember]
        private ObservableCollection<LandUseGroup> _waterquality = new ObservableCollection<LandUseGroup>();
        public virtual void UpdateLandUseArea() { }

        public void CalculateLandUseImpact(IRunSimulationSummary run)
        {
            WaterQuality waterquality = run.WaterQuality;
            decimal t_tss, t_tp;
            t_tss = t_tp = 0;

            if (waterquality != null)
            {
                for (int i = 0; i < LandUseGroup.Count; i++)
                {
                    var llg = LandUseGroup[i];
                    // The match on name is case-insensitive through ToLower and the first match
                    // wins; groups without a match add nothing.
                    var wlu = run.WaterQuality.WaterQualityLandUse.Where(item => item.Name.ToLower() == llg.LandCover.ToLower()).FirstOrDefault();
                    if (wlu != null && llg.LandCover.ToLower() == wlu.Name.ToLower())
                    {                 
                      // Each group adds its percentage of the land use's load. For example, 40% of
                      // a cover with TSS 100 adds 40 and 60% of one with TSS 50 adds 30, giving
                      // TSS 70.
                      t_tss += (decimal)(llg.Percentage * wlu.TSS) / 100;
                      t_tp += (decimal)(llg.Percentage * wlu.TP) / 100;
                }
            }

            }

            // Both values are assigned through the properties, so changes are tracked and
            // announced; without water-quality data both become 0.
            TSS = t_tss;
            TP = t_tp;
        }
    }
}

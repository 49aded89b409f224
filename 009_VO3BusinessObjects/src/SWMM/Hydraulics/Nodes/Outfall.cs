/*
 * Holds the settings of an end node where water leaves the network: the type of boundary
 * condition, a fixed stage, tidal curve or time series, a tide gate flag and an optional external
 * data file. Setters call SetModified, store the value and raise a notification. The time series
 * is saved only as its Id and is looked up again from the scenario's list on the first read after
 * loading. PopulateProperties reads one type-specific value and takes the tide gate flag from the
 * last value. GetPropertiesAndBrowsables shows either the external file or the time series, and
 * the indexer warns about links into or out of the outfall.
 */
#region

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using GIS.BusinessObjects.Attributes;
using VALRENO;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using Pri.LongPath;
using VO3.BusinessObjects.Properties;
using ThirdParty.Logger;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

#endregion

namespace VO3.BusinessObjects.SWMM.Hydraulics.Nodes
{
    [DataContract]
    public class Outfall : Node
    {
        [DataMember]
        private YESNO _tideGate;
        [DataMember]
        private OutfallType _outfallType;
        [DataMember]
        private double _fixedStage;
        [DataMember]
        private TidalCurve _tidalCurve;
        [DataMember]
        private Boolean _useExternalDataFile;
        [DataMember]
        private string _externalDataFile;
        /// <summary>
        /// Not a data member, so this reference is not serialized; after loading it is null until
        /// the TimeSeries getter finds it again from _timeSeriesId.
        /// </summary>
        private TimeSeries _timeSeries;
        [DataMember]
        private Guid _timeSeriesId;


        #region Properties
        [DisplayName("Tide Gate")]
        [Description("Select YES if outfall contains a tide gate to prevent backflow")]
        [Category("Parameter")]
        [PropertyOrder(5)]
        [ShowInAttributeTable]
        public YESNO TideGate
        {
            get { return _tideGate; }
            set
            {
                SetModified(this, "TideGate", _tideGate, value);
                _tideGate = value;
                OnPropertyChanged("TideGate");
            }
        }

        [DisplayName("Type")]
        [Description("Type of outfall boundary condition")]
        [Category("Parameter")]
        [PropertyOrder(6)]
        [ShowInAttributeTable]
        public OutfallType OutfallType
        {
            get { return _outfallType; }
            set
            {
                SetModified(this, "Type", _outfallType, value);
                _outfallType = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Filled by PopulateProperties only for a Fixed outfall, and it has no unit attribute.
        /// </summary>
        [DisplayName("Fixed Stage")]
        [Description("Water elevation for a FIXED type of boundary condition")]
        [Category("Fixed Outfall")]
        [PropertyOrder(31)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double FixedStage
        {
            get { return _fixedStage; }
            set
            {
                SetModified(this, "FixedStage", _fixedStage, value);
                _fixedStage = value;
                OnPropertyChanged("FixedStage");
            }
        }

        [DisplayName("Tidal Outfall")]
        [Description("Tidal Curve relating water elevation to hour of the day for a TIDAL outfall")]
        [Category("Tidal Outfall")]
        [ComboBoxEdit("TidalCurves", true, true, "", "")]
        [PropertyOrder(41)]
        [ShowInAttributeTable("ToStringProperty", "")]
        public TidalCurve TidalCurve
        {
            get { return _tidalCurve; }
            set
            {
                SetModified(this, "TidalCurveCollection", _tidalCurve, value);
                _tidalCurve = value;
                OnPropertyChanged("TidalCurveCollection");
            }
        }

        /// <summary>
        /// Decides which of ExternalDataFile and TimeSeries GetPropertiesAndBrowsables marks as
        /// browsable.
        /// </summary>
        [DisplayName("Use External Data File")]
        [Category("Time Series Outfall")]
        [PropertyOrder(51)]
        [ShowInAttributeTable]
        public Boolean UseExternalDataFile
        {
            get { return _useExternalDataFile; }
            set
            {
                SetModified(this, "UseExternalDataFile", _useExternalDataFile, value);
                _useExternalDataFile = value;
                OnPropertyChanged("UseExternalDataFile");
            }
        }

        [DisplayName("External Data File")]
        [Category("Time Series Outfall")]
        [FilePathEdit("Time Series Files (*.DAT)|*.DAT")]
        [PropertyOrder(52)]
        [ShowInAttributeTable]
        public string ExternalDataFile
        {
            get { return _externalDataFile; }
            set
            {
                SetModified(this, "ExternalDataFile", _externalDataFile, value);
                _externalDataFile = value;
                OnPropertyChanged("ExternalDataFile");
            }
        }


        [DisplayName("Time Series")]
        [Description("Time series for a TIMESERIES boundary condition (after specifing a time series)")]
        [Category("Time Series Outfall")]
        [ComboBoxEdit("TimeSeries", true, true, "", "")]
        [PropertyOrder(53)]
        [ShowInAttributeTable("ToStringProperty", "")]
        public TimeSeries TimeSeries
        {
            get
            {
                // The lookup runs only when an Id is stored, nothing is cached yet and a scenario
                // is attached. If no series matches, the cache stays null and the search runs
                // again on the next read.
                if (_timeSeriesId != Guid.Empty && _timeSeries == null && Scenario != null)
                {
                    _timeSeries =
                        (Scenario as ScenarioSWMM).TimeSeries.Where(item => item.Id == _timeSeriesId).FirstOrDefault();
                }
                return _timeSeries;
            }
            set
            {
                // Assigning a value equal to the current one returns early, without recording a
                // change or raising a notification.
                if (_timeSeries == value)
                    return;
                SetModified(this, "TimeSeries", _timeSeries, value);
                _timeSeries = value;
                // Setting null clears the Id to Guid.Empty; otherwise the Id follows the series,
                // so the serialized field keeps the selection.
                _timeSeriesId = _timeSeries == null ? Guid.Empty : _timeSeries.Id;
                OnPropertyChanged("TimeSeries");
            }
        }
        #endregion

        public Outfall()
        {
        }
        #region ICreatable

        /// <summary>
        /// Unlike Divider, copies no type-specific values; only the shared node attributes move to
        /// the new element. Returns null when the factory result is not a Node or an exception
        /// occurs.
        /// </summary>
        public override Glyph ConvertTo(Type type)
        {
            Node newElement = null;
            try
            {
                if ((newElement = (GlyphFactory.CreateGlyphInstance(type, NHYD, null) as Node)) != null)
                {
                    newElement.Id = Id;
                    newElement.Left = Left;
                    newElement.Top = Top;
                    newElement.Name = type.Name + " - " + NHYD;
                    newElement.Tag = Tag;
                    newElement.Inflows = Inflows;
                    newElement.Treatment = Treatment;
                    newElement.InvertEl = InvertEl;
                    newElement.SystemType = SystemType;
                    if (Scenario.HasGIS)
                        if (Geometry != null)
                            newElement.Geometry = (Geometry as IClone).Clone() as IPoint;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return newElement;
        }

        public override VALRENOObject Clone()
        {
            State holder = State;
            TimeSeries savedata = _timeSeries;
            TidalCurve savedataTidalCurve = _tidalCurve;
            // Both references are cleared so the base clone does not copy them.
            _timeSeries = null;
            _tidalCurve = null;
            Outfall clone = (Outfall)base.Clone();

            _timeSeries = savedata;
            // Assigning through the clone's setter also sets the clone's _timeSeriesId and raises
            // its notification. When savedata is null the setter returns early, because the
            // clone's reference is already null.
            clone.TimeSeries = savedata;

            _tidalCurve = savedataTidalCurve;
            clone.TidalCurve = savedataTidalCurve;
            State = holder;
            return clone;
        }

        /// <summary>
        /// The base dictionary must not already contain these two names, because Dictionary.Add
        /// throws on a duplicate key. Exactly one of the two comes out as browsable.
        /// </summary>
        public override Dictionary<string, Boolean> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> result = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, Boolean>();
            // For example, when UseExternalDataFile is true, ExternalDataFile is shown and
            // TimeSeries is hidden; when it is false the reverse applies.
            result.Add(GetPropertyName(() => this.ExternalDataFile), UseExternalDataFile);
            result.Add(GetPropertyName(() => this.TimeSeries), !UseExternalDataFile);
            return result;
        }

        /// <summary>
        /// Values by position: 0 is the name, 1 the invert elevation, 2 the type and 3 the value
        /// for that type, and the last value is always the tide gate flag. Types other than Fixed,
        /// Tidal and TimeSeries read nothing at position 3. For example,
        /// ["O1","10","FIXED","2.5","NO"] sets FixedStage to 2.5.
        /// </summary>
        public override void PopulateProperties(String[] parameters)
        {
            try
            {
                Name = NHYD = parameters[0];
                // Unlike Divider, no culture is passed, so the number is parsed with the current
                // culture's format.
                InvertEl = Convert.ToDouble(parameters[1]);
                OutfallType = (OutfallType)Enum.Parse(typeof(OutfallType), parameters[2], true);
                switch (OutfallType)
                {
                    case OutfallType.Fixed:
                        // "*" means no value is given, so the property keeps its current value.
                        if (parameters[3] != "*")
                            FixedStage = Convert.ToDouble(parameters[3]);
                        break;
                    case OutfallType.Tidal:
                        if (parameters[3] != "*")
                            TidalCurve = BaseCurve.GetOrCreate(parameters[3], typeof(TidalCurve), Scenario as ScenarioSWMM) as TidalCurve;
                        break;
                    case OutfallType.TimeSeries:
                        // Quotes are trimmed only for the emptiness test, so "\"\"" is skipped,
                        // but a non-empty name is passed to GetOrCreate with its quotes still in
                        // place.
                        if (!String.IsNullOrEmpty(parameters[3].Trim(new Char[] { '"' })) && parameters[3] != "*")
                            TimeSeries = TimeSeries.GetOrCreate(parameters[3], Scenario as ScenarioSWMM);
                        break;
                }
                // Always reads the last value whatever the list length. The parse is
                // case-sensitive here, so the text must match the YESNO member names exactly.
                TideGate = (YESNO)Enum.Parse(typeof(YESNO), parameters[parameters.Length - 1]);
            }
            catch (Exception ex)
            {
                // An index, number or enum error is logged at debug level and swallowed; values
                // set before the failure stay set.
                Logger.Log.Debug(ex);
            }
        }

        public override string GetDefaultPrefix()
        {
            // Returns the outfall prefix from the scenario's default values; with no scenario the
            // prefix is an empty string.
            if (Scenario != null)
                return (Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.OutfallsPrefix;
            return string.Empty;
        }
        #endregion

        #region ISWMMData

        /// <summary>
        /// Unlike Divider, both checks run for every column name. More than one incoming Link adds
        /// one message and any child glyph adds another. For example, two incoming links and one
        /// outgoing link give two messages joined by a newline.
        /// </summary>
        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {
                string error = base[columnName];

                // The count of Link glyphs is skipped when there is at most one parent, because
                // then it cannot be greater than one.
                if (ParentGlyphs.Count > 1)
                    if (ParentGlyphs.OfType<Link>().Count() > 1)
                        error += Properties.Resources.OUTFALL_E_MULTILINKIN + Environment.NewLine;

                // Check links out...                
                if (ChildGlyphs.Count > 0)
                    error += Properties.Resources.OUTFALL_E_LINKOUT + Environment.NewLine;

                // Trailing \r and \n characters are removed, so the last message does not end in a
                // newline.
                error = error.TrimEnd("\r\n".ToCharArray());
                return error;
            }
        }
        #endregion
    }
}

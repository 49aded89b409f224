/*
 * Holds the SHEAR1 glyph's inputs as change-tracked properties and turns them into a flat
 * parameter record and back. IOPT drives everything else through UsesCrossSection: the record
 * checks, which inputs the property grid shows, and which tail of the record is written and read.
 * Each setter calls SetModified with the old and new values before it assigns, then raises
 * OnPropertyChanged. GenerateParameters and PopulateProperties must keep the same value order,
 * since the reader walks one running index through the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using ThirdParty.Logger;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// SHEAR1: computes bed shear stress on the series of its single source at the stations ISTAT
    /// and compares it with the critical shear stress of each station. Like EXCEEDANCE CURVES it
    /// produces no new series: downstream glyphs read the source's flow unchanged.
    /// IOPT A and B take the shear from a power function of depth (A) or flow (B), one row per
    /// station; IOPT C takes it from a cross section between the left and right bank and a
    /// velocity exponent per station.
    /// </summary>
    [DataContract]
    [CategoryOrder("Parameter", 100)]
    [CategoryOrder("Power Function", 110)]
    [CategoryOrder("Cross Section", 120)]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class Shear : Glyph
    {
        #region Members
        /// <summary>
        /// Defaults to option A, so a new glyph starts with the power-function inputs and skips the
        /// cross-section checks until IOPT is set to C.
        /// </summary>
        [DataMember]
        private ShearIOPT _iopt = ShearIOPT.OptionA;

        /// <summary>
        /// Holds the station list. Each per-station table below is checked against this count and
        /// read back with it.
        /// </summary>
        [DataMember]
        private ObservableCollection<NominalValue> _stations;

        [DataMember]
        private ObservableCollection<TAUCRT> _criticalShearStresses;

        [DataMember]
        private ObservableCollection<SHEARDEPTHPOWER> _shearPowerFunctions;

        /// <summary>
        /// Used only under option C, where at least two points are required.
        /// </summary>
        [DataMember]
        private ObservableCollection<CrossSection> _crossSection;

        [DataMember]
        private ObservableCollection<VEXPO> _velocityExponents;

        /// <summary>
        /// Both banks start at 0, so a new option-C glyph fails the rule that left must be less
        /// than right until they are set.
        /// </summary>
        [DataMember]
        private decimal _leftBank;

        [DataMember]
        private decimal _rightBank;
        #endregion

        #region Constructors
        public Shear()
            : base() { }
        #endregion

        #region Properties

        /// <summary>
        /// RefreshProperties.All makes the grid query the properties again after a change, so the
        /// visibility map from GetPropertiesAndBrowsables can swap the power-function and
        /// cross-section inputs.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("IOPT")]
        [Description("Shear option: A - shear/depth power function, B - shear/flow power function, C - cross section")]
        [PropertyOrder(10)]
        [RefreshProperties(RefreshProperties.All)]
        public ShearIOPT IOPT
        {
            get { return _iopt; }
            set
            {
                // Called before the assignment so it still receives the old value next to the new
                // one.
                SetModified(this, "IOPT", _iopt, value);
                _iopt = value;
                // Raised after the field changes so listeners read the new option. This also
                // changes what UsesCrossSection returns.
                OnPropertyChanged("IOPT");
            }
        }

        [Category("Parameter")]
        [DisplayName("ISTAT")]
        [Description("Stations at which the shear stress is computed")]
        [PropertyOrder(11)]
        [CollectionEditor("Station Editor", 10)]
        public ObservableCollection<NominalValue> Stations
        {
            get
            {
                // A null field, as on a new glyph or after loading data that lacks this member,
                // reads as an empty collection and is never returned as null.
                if (_stations == null)
                {
                    _stations = new ObservableCollection<NominalValue>();
                }
                return _stations;
            }
            // A null assigned here is replaced by a fresh empty collection on the next get.
            set
            {
                SetModified(this, "Stations", _stations, value);
                _stations = value;
                OnPropertyChanged("Stations");
            }
        }

        [Category("Parameter")]
        [DisplayName("TAUCRT")]
        [Description("Critical shear stress, one row per station")]
        [PropertyOrder(12)]
        [CollectionEditor("Critical Shear Stress Editor", 10)]
        public ObservableCollection<TAUCRT> CriticalShearStresses
        {
            get
            {
                if (_criticalShearStresses == null)
                {
                    _criticalShearStresses = new ObservableCollection<TAUCRT>();
                }
                return _criticalShearStresses;
            }
            set
            {
                SetModified(this, "CriticalShearStresses", _criticalShearStresses, value);
                _criticalShearStresses = value;
                OnPropertyChanged("CriticalShearStresses");
            }
        }

        [Category("Power Function")]
        [DisplayName("SDEPTH")]
        [Description("Shear power function (ACOEF, XMIN, AEXPO), one row per station")]
        [PropertyOrder(13)]
        [CollectionEditor("Shear Power Function Editor", 10)]
        public ObservableCollection<SHEARDEPTHPOWER> ShearPowerFunctions
        {
            get
            {
                if (_shearPowerFunctions == null)
                {
                    _shearPowerFunctions = new ObservableCollection<SHEARDEPTHPOWER>();
                }
                return _shearPowerFunctions;
            }
            set
            {
                SetModified(this, "ShearPowerFunctions", _shearPowerFunctions, value);
                _shearPowerFunctions = value;
                OnPropertyChanged("ShearPowerFunctions");
            }
        }

        /// <summary>
        /// The factor 3.2808399 is feet per metre, used to show the distance in either unit.
        /// </summary>
        [Category("Cross Section")]
        [DisplayName("LDTOB")]
        [Description("Distance to the left bank")]
        [PropertyOrder(14)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal LeftBank
        {
            get { return _leftBank; }
            set
            {
                SetModified(this, "LeftBank", _leftBank, value);
                _leftBank = value;
                OnPropertyChanged("LeftBank");
            }
        }

        [Category("Cross Section")]
        [DisplayName("RDTOB")]
        [Description("Distance to the right bank")]
        [PropertyOrder(15)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal RightBank
        {
            get { return _rightBank; }
            set
            {
                SetModified(this, "RightBank", _rightBank, value);
                _rightBank = value;
                OnPropertyChanged("RightBank");
            }
        }

        [Category("Cross Section")]
        [DisplayName("XDEPTH")]
        [Description("Cross section points (Y, Z)")]
        [PropertyOrder(16)]
        [CollectionEditor("Cross Section Editor", 50, DisplayChart = true, ChartTitle = "Cross Section", ChartXAxis = "Y", ChartYAxis = "Z", SortedColumnName = "Y")]
        public ObservableCollection<CrossSection> CrossSectionPoints
        {
            get
            {
                if (_crossSection == null)
                {
                    _crossSection = new ObservableCollection<CrossSection>();
                }
                return _crossSection;
            }
            set
            {
                SetModified(this, "CrossSectionPoints", _crossSection, value);
                _crossSection = value;
                OnPropertyChanged("CrossSectionPoints");
            }
        }

        [Category("Cross Section")]
        [DisplayName("VEXPO")]
        [Description("Exponent of the velocity/flow power function, one row per station")]
        [PropertyOrder(17)]
        [CollectionEditor("Velocity Exponent Editor", 10)]
        public ObservableCollection<VEXPO> VelocityExponents
        {
            get
            {
                if (_velocityExponents == null)
                {
                    _velocityExponents = new ObservableCollection<VEXPO>();
                }
                return _velocityExponents;
            }
            set
            {
                SetModified(this, "VelocityExponents", _velocityExponents, value);
                _velocityExponents = value;
                OnPropertyChanged("VelocityExponents");
            }
        }

        /// <summary>
        /// Option C uses the cross section, the others the power function.
        /// </summary>
        private bool UsesCrossSection
        {
            // This one test selects the validation rules, the visible inputs, and the layout of
            // the written and read record.
            get { return IOPT == ShearIOPT.OptionC; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// An empty or null columnName runs every check, while a property name runs only the checks
        /// tied to it. Messages collect one per line, and ErrorFlag is set from whichever query ran
        /// last.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;
                // The base glyph's messages come first, then this class adds its own.
                error += base[columnName];

                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    // The glyph needs at least one parent glyph as its source series.
                    if (this.ParentGlyphs.Count < 1)
                    {
                        error += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }

                if (String.IsNullOrEmpty(columnName) || columnName == "Stations")
                {
                    if (Stations.Count < 1)
                    {
                        error += Resources.SHEAR_E_ISTATCOUNT + Environment.NewLine;
                    }
                }

                // Every per-station table holds exactly one row for each station.
                if (String.IsNullOrEmpty(columnName) || columnName == "CriticalShearStresses")
                {
                    // With 3 stations and 2 TAUCRT rows, the counts differ and the message is
                    // added. With no stations and no rows, this check passes and only the
                    // station-count message fires.
                    if (CriticalShearStresses.Count != Stations.Count)
                    {
                        error += Resources.SHEAR_E_TAUCRTROWS + Environment.NewLine;
                    }
                }

                // Under option C, leftover power-function rows are ignored and do not block the
                // glyph.
                if (!UsesCrossSection && (String.IsNullOrEmpty(columnName) || columnName == "ShearPowerFunctions"))
                {
                    if (ShearPowerFunctions.Count != Stations.Count)
                    {
                        error += Resources.SHEAR_E_SDEPTHROWS + Environment.NewLine;
                    }
                }

                if (UsesCrossSection)
                {
                    // Asking about either bank runs this check, because the rule ties both
                    // together. Left 5 and right 5 fails, since equal banks are not allowed.
                    if (String.IsNullOrEmpty(columnName) || columnName == "LeftBank" || columnName == "RightBank")
                    {
                        if (LeftBank >= RightBank)
                        {
                            error += Resources.SHEAR_E_LEFTRIGHTDTOB + Environment.NewLine;
                        }
                    }

                    // A cross section needs at least two points.
                    if (String.IsNullOrEmpty(columnName) || columnName == "CrossSectionPoints")
                    {
                        // A section with 1 point fails here, while 2 points pass.
                        if (CrossSectionPoints.Count < 2)
                        {
                            error += Resources.SHEAR_E_XDEPTHROWS + Environment.NewLine;
                        }
                    }

                    if (String.IsNullOrEmpty(columnName) || columnName == "VelocityExponents")
                    {
                        if (VelocityExponents.Count != Stations.Count)
                        {
                            error += Resources.SHEAR_E_VEXPOROWS + Environment.NewLine;
                        }
                    }
                }

                // Removes the trailing newline so a single error comes back as the message alone.
                // An empty result clears ErrorFlag.
                error = error.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(error);

                return error;
            }
        }

        /// <summary>
        /// Shows the power function or the cross section inputs, after IOPT.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // Falls back to a new dictionary if the base returns null. The base must not already
            // list these names, because Add throws on a duplicate key.
            Dictionary<string, bool> dict = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // The power functions are visible exactly when the four cross-section inputs are
            // hidden.
            dict.Add(GetPropertyName(() => ShearPowerFunctions), !UsesCrossSection);
            dict.Add(GetPropertyName(() => LeftBank), UsesCrossSection);
            dict.Add(GetPropertyName(() => RightBank), UsesCrossSection);
            dict.Add(GetPropertyName(() => CrossSectionPoints), UsesCrossSection);
            dict.Add(GetPropertyName(() => VelocityExponents), UsesCrossSection);

            return dict;
        }

        /// <summary>
        /// Writes the record; the first value is the input series, which the run replaces by the
        /// data index of the source. PopulateProperties reads the values in the same order.
        /// </summary>
        public override float[] GenerateParameters()
        {
            // Clears the shared buffers so a repeated call does not append to the previous record.
            Parameters.Clear();
            Builder.Clear();

            ProcessProperty(GetPropertyName(() => NHYD));
            ProcessProperty(GetPropertyName(() => IOPT));
            // The station count is written before the stations, because the reader needs it to
            // know how many station values and per-station rows follow.
            ProcessProperty("NSTAT", Stations.Count);
            ProcessProperty(GetPropertyName(() => Stations));
            ProcessProperty(GetPropertyName(() => CriticalShearStresses));

            // Only the branch for the current option is written. Rows kept for the other option
            // never reach the record.
            if (UsesCrossSection)
            {
                ProcessProperty(GetPropertyName(() => LeftBank));
                ProcessProperty(GetPropertyName(() => RightBank));
                // The point count precedes the points for the same reason NSTAT precedes the
                // stations.
                ProcessProperty("NPTS", CrossSectionPoints.Count);
                ProcessProperty(GetPropertyName(() => CrossSectionPoints));
                ProcessProperty(GetPropertyName(() => VelocityExponents));
            }
            else
            {
                ProcessProperty(GetPropertyName(() => ShearPowerFunctions));
            }

            return Parameters.ToArray();
        }

        /// <summary>
        /// Reads a SHEAR1 record in the order GenerateParameters writes it; the first value names
        /// the block of the source series.
        /// </summary>
        public override void PopulateProperties(
            List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks,
            bool hasRainfall, bool hasTemperature)
        {
            // Index of the next value to consume. Each read advances it by one.
            int runner = 0;

            try
            {
                // The first value is the source's block id, which is resolved through
                // glyphIdBlocks to connect the parent glyph.
                ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[runner++]));

                // IOPT is set before the branch below because UsesCrossSection reads it. A number
                // that is not OptionC is read as a power-function record.
                IOPT = (ShearIOPT)Convert.ToInt32(parameters[runner++]);
                // Sets the row count for the stations, the critical stresses, and either the
                // velocity exponents or the power functions. Option A with 2 stations gives
                // 1+1+1+2+2+2×3 = 13 values.
                int stationCount = Convert.ToInt32(parameters[runner++]);

                // Each table is cleared before it is filled, so reading a record twice replaces
                // rows instead of appending them.
                Stations.Clear();
                for (int i = 0; i < stationCount; i++)
                {
                    Stations.Add(new NominalValue() { Value = parameters[runner++] });
                }

                CriticalShearStresses.Clear();
                for (int i = 0; i < stationCount; i++)
                {
                    CriticalShearStresses.Add(new TAUCRT() { CriticalShearStress = parameters[runner++] });
                }

                if (UsesCrossSection)
                {
                    // The banks are set through their properties, so each assignment is
                    // change-tracked like an edit.
                    LeftBank = parameters[runner++];
                    RightBank = parameters[runner++];

                    int pointCount = Convert.ToInt32(parameters[runner++]);
                    CrossSectionPoints.Clear();
                    for (int i = 0; i < pointCount; i++)
                    {
                        // Object initializer assignments run in written order, so Y takes the
                        // earlier value of each pair and Z the later one.
                        CrossSectionPoints.Add(new CrossSection() { Y = parameters[runner++], Z = parameters[runner++] });
                    }

                    VelocityExponents.Clear();
                    for (int i = 0; i < stationCount; i++)
                    {
                        VelocityExponents.Add(new VEXPO() { Exponent = parameters[runner++] });
                    }
                }
                else
                {
                    ShearPowerFunctions.Clear();
                    for (int i = 0; i < stationCount; i++)
                    {
                        // Three values per station, in the order ACOEF, XMIN, AEXPO.
                        ShearPowerFunctions.Add(new SHEARDEPTHPOWER() { ACOEF = parameters[runner++], XMIN = parameters[runner++], AEXPO = parameters[runner++] });
                    }
                }
            }
            catch (Exception ex)
            {
                // A record shorter than expected throws when indexing past the end. The error is
                // logged and rethrown with its stack intact, and any properties already assigned
                // keep their new values.
                Logger.Log.Debug(ex);
                throw;
            }
        }
        #endregion
    }
}

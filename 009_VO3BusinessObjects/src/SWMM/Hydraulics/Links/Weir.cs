using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.Metadata;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.SWMM;
using System.Collections.Generic;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Links
{
    /// <summary>
    /// Represents a weir.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Weir : Link
    {
        #region Attributes

        /// <summary>
        /// The type of weir.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private WeirType _type = default(WeirType);

        /// <summary>
        /// The height of weir.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _height = 1;

        /// <summary>
        /// The length of weir.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _length = 1;

        /// <summary>
        /// The side slope of weir.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _sideSlope;

        /// <summary>
        /// The height of weir opening from inlet node invert.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _inletOffset;

        /// <summary>
        /// The discharge coef
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _dischargeCoeff = 3.33;

        /// <summary>
        /// Select Yes if weir contains a flap fate to prevent backflow.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private YESNO _flapGate = default(YESNO);

        /// <summary>
        /// number of end contractions.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private EndContractions _endContractions = default(EndContractions);

        /// <summary>
        /// Discharge coefficient for flow through the triangular ends of a TRAPEZOIDAL weir.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _endCoeff;

        /// <summary>
        /// The intial upstream invert elevation either from clearpoint or automatically assances asuming constant slope.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        private double _upStreamInvert;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// The name of the upstream node.
        /// </summary>
        [DisplayName("From Node")]
        [Description("The name of the from node")]
        [Category("General")]
        [PropertyOrder(4)]
        [ShowInAttributeTable]
        [MergablePropertyAttribute(false)]
        public override string FromNodeId
        {
            get
            {
                return base.FromNodeId;
            }

            set
            {
                base.FromNodeId = value;

                //update the upstream inv
                UpStreamInvert = UpStreamInvert;
            }
        }

        /// <summary>
        /// Type of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Type")]
        [Description("Type of weir")]
        [PropertyOrder(21)]
        [ShowInAttributeTable("", "WeirType")]
        public WeirType Type
        {
            get { return _type; }
            set
            {
                SetModified(this, "Type", _type, value);
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Height of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Height")]
        [Description("Vertical height of weir opening")]
        [PropertyUnitsAttribute("m", "ft", 3.28083990)]
        [PropertyOrder(22)]
        [ShowInAttributeTable]
        [VisibleInFormulaAttribute(true)]
        [RequiredImportLayerAttribute]
        public double Height
        {
            get { return _height; }
            set
            {
                SetModified(this, "Height", _height, value);
                _height = value;
                OnPropertyChanged("Height");
            }
        }
        
        /// <summary>
        /// Length of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Length")]
        [Description("Horizontal length of weir crest (or crown for V-NOTCH weir)")]
        [PropertyUnitsAttribute("m", "ft", 3.28083990)]
        [PropertyOrder(23)]
        [ShowInAttributeTable]
        [VisibleInFormulaAttribute(true)]
        [RequiredImportLayerAttribute]
        public double Length
        {
            get { return _length; }
            set
            {
                SetModified(this, "Length", _length, value);
                _length = value;
                OnPropertyChanged("Length");

                //update geometry
                if (GeometryLink) UpdateGeometryData();
            }
        }

        /// <summary>
        /// Side Slope of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Side Slope")]
        [Description("Slope (width-to-height) of TRAPEZOIDAL weir side walls")]
        [PropertyOrder(24)]
        [ShowInAttributeTable]
        [VisibleInFormulaAttribute(true)]
        public double SideSlope
        {
            get { return _sideSlope; }
            set
            {
                SetModified(this, "SideSlope", _sideSlope, value);
                _sideSlope = value;
                OnPropertyChanged("SideSlope");
            }
        }

        /// <summary>
        /// Offset of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Inlet Offset")]
        [Description("Depth of botton of weir opening from inlet node invert")]
        [PropertyUnitsAttribute("m", "ft", 3.28083990)]
        [PropertyOrder(25)]
        [ShowInAttributeTable]
        [VisibleInFormulaAttribute(true)]
        [RequiredImportLayerAttribute]
        public double InletOffset
        {
            get { return _inletOffset; }
            set
            {
                SetModified(this, "InletOffset", _inletOffset, value);
                _inletOffset = value;
                OnPropertyChanged("InletOffset");
            }
        }

        /// <summary>
        /// UpStreamInvert of the weir.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override double UpStreamInvert
        {
            get
            {
                // The owning scenario wins and the active scenario is the fallback. When neither
                // is a ScenarioSWMM, the invert is just the stored offset.
                ScenarioSWMM scenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;
                double upStreamInvert = InletOffset;

                //in depth-offset mode the from node invert is added
                if (scenario != null && scenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth)
                {
                    if(FromNode != null) upStreamInvert += FromNode.InvertEl;
                }

                return upStreamInvert;
            }
            set
            {
                ScenarioSWMM scenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;

                // This is the inverse of the getter. In Depth mode the from node invert is
                // subtracted, so setting 100.5 on a node at 100.0 stores an InletOffset of 0.5.
                if (scenario != null && scenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth)
                {
                    if(FromNode != null) value -= FromNode.InvertEl;
                }

                InletOffset = value;
            }
        }

        /// <summary>
        /// Discharge coef of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Discharge Coeff.")]
        [Description("Dsicharge coefficient for central portion of weir")]
        [PropertyUnitsAttribute("CMS", "CFS", 35.31466621266132)]
        [PropertyOrder(26)]
        [ShowInAttributeTable]
        [VisibleInFormulaAttribute(true)]
        public double DischargeCoeff
        {
            get { return _dischargeCoeff; }
            set
            {
                SetModified(this, "DischargeCoeff", _dischargeCoeff, value);
                _dischargeCoeff = value;
                OnPropertyChanged("DischargeCoeff");
            }
        }

        /// <summary>
        /// Flap gate of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Flap Gate")]
        [Description("Select Yes if weir contains a flap fate to prevent backflow")]
        [PropertyOrder(27)]
        [ShowInAttributeTable]
        public YESNO FlapGate
        {
            get { return _flapGate; }
            set
            {
                SetModified(this, "FlapGate", _flapGate, value);
                _flapGate = value;
                OnPropertyChanged("FlapGate");
            }
        }

        /// <summary>
        /// Number of end contractions of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("End Contractions")]
        [Description("number of end contractions")]
        [PropertyOrder(28)]
        [ShowInAttributeTable]
        public EndContractions EndContractions
        {
            get { return _endContractions; }
            set
            {
                SetModified(this, "EndContractions", _endContractions, value);
                _endContractions = value;
                OnPropertyChanged("EndContractions");
            }
        }

        /// <summary>
        /// End coef. of weir.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("End Coeff.")]
        [Description("Discharge coefficient for flow through the triangular ends of a TRAPEZOIDAL weir")]
        [PropertyUnitsAttribute("CMS", "CFS", 35.31466621266132)]
        [PropertyOrder(29)]
        [ShowInAttributeTable]
        [VisibleInFormulaAttribute(true)]
        public double EndCoeff
        {
            get { return _endCoeff; }
            set
            {
                SetModified(this, "EndCoeff", _endCoeff, value);
                _endCoeff = value;
                OnPropertyChanged("EndCoeff");
            }
        }       
        #endregion

        #region Constructors
        public Weir() { }
        #endregion

        #region Methods

        /// <summary>
        /// Populates properties from the passed parameters.
        /// </summary>
        /// <param name="parameters">The input parameters.</param>
        public override void PopulateProperties(string[] parameters, List<Tuple<object, object>> childParent)
        {
            int index = 0;

            try
            {
                // The fields are read in fixed order: name, from node, to node, type, offset,
                // discharge coefficient, then optional flap gate, end contractions and end
                // coefficient. The two node ids are queued as child/parent pairs in childParent
                // for later resolution rather than being linked here.
                Name = NHYD = parameters[index++];
                childParent.Add(new Tuple<object, object>(parameters[index++], this));
                childParent.Add(new Tuple<object, object>(this, parameters[index++]));
                // Hyphens are stripped and case is ignored so that input spellings with a hyphen,
                // such as the V-NOTCH form, parse into the enum.
                Type = (WeirType)Enum.Parse(typeof(WeirType), parameters[index++].Replace("-", ""), true);
                InletOffset = Convert.ToDouble(parameters[index++]);
                DischargeCoeff = Convert.ToDouble(parameters[index++]);

                // The trailing fields are optional. The index only advances when a field exists,
                // so a shorter line keeps the defaults.
                if (parameters.Length > index) FlapGate = (YESNO)Enum.Parse(typeof(YESNO), parameters[index++], true);
                if (parameters.Length > index)
                {
                    // "0" maps to Zero and "1" maps to One. Any other text maps to Two.
                    EndContractions = parameters[index++] == "0" ? EndContractions.Zero : parameters[index - 1] == "1" ? EndContractions.One : EndContractions.Two;
                }
                // This read is not guarded by a length check. On a short line it throws, the catch
                // logs it, and fields assigned earlier keep their parsed values.
                EndCoeff = Convert.ToDouble(parameters[index++]);

            }
            catch (Exception e)
            {
                // Parse failures are only logged at debug level. The weir is left partly populated
                // and the caller is not told.
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// Converts a weir to another compatible link type
        /// </summary>
        /// <param name="type">Type to convert to</param>
        /// <returns>New link</returns>
        public override Glyph ConvertTo(Type type)
        {
            Link newLink = null;

            try
            {
                // Only Conduit, Orifice and Outlet get weir-specific values copied. Any other type
                // gets only the common properties below, and a type the factory cannot cast to
                // Link yields null.
                newLink = GlyphFactory.CreateGlyphInstance(type, NHYD, null) as Link;

                //convert
                if (type == typeof(Conduit))
                {
                    (newLink as Conduit).InletOffset = InletOffset;
                    (newLink as Conduit).FlapGate = FlapGate;
                    (newLink as Conduit).Length = Length;
                }
                else if (type == typeof(Orifice))
                {
                    (newLink as Orifice).FlapGate = FlapGate;
                    (newLink as Orifice).InletOffset = InletOffset;
                    (newLink as Orifice).DischargeCoeff = DischargeCoeff;
                    (newLink as Orifice).Height = Height;
                }
                else if (type == typeof(Outlet))
                {
                    (newLink as Outlet).FlapGate = FlapGate;
                    (newLink as Outlet).InletOffset = InletOffset;
                }

                //update common props
                if (newLink != null)
                {
                    newLink.Id = Id;
                    // The new link reuses the weir's Id, so it is meant to replace the weir rather
                    // than sit beside it. Its display name is prefixed with the target type name.
                    newLink.Name = string.Format("{0} - {1}", type.Name, NHYD);
                    newLink.Tag = Tag;
                    newLink.Description = Description;
                    newLink.Left = Left;
                    newLink.Top = Top;
                    newLink.SystemType = SystemType;

                    //update gem prop
                    if (Scenario.HasGIS && Geometry != null) newLink.Geometry = (Geometry as ESRI.ArcGIS.esriSystem.IClone).Clone() as IPolyline;
                }
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }

            return newLink;
        }

        /// <summary>
        /// Returns the default prefix for the current glyph.
        /// </summary>
        /// <returns>The default prefix for the current glyph.</returns>
        public override string GetDefaultPrefix()
        {
            // This assumes a non-null Scenario is a ScenarioSWMM. Without a scenario there is no
            // prefix.
            if (Scenario != null) return ((Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix).RegulatorsPrefix;

            return string.Empty;
        }

        /// <summary>
        /// Updates the geometry data based on the visual data.
        /// </summary>
        public override void UpdateGeometryData()
        {
            IPolyline geometry = Geometry as IPolyline;

            if (geometry != null)
            {
                // The polyline length is rounded to the configured precision before comparing, so
                // tiny floating differences do not mark the weir as modified. The Length setter
                // calls back into this method when GeometryLink is set; because equal lengths are
                // skipped, the second pass does nothing.
                double length = Math.Round(Math.Abs(geometry.Length), Settings.Singleton.Precision);
                if (length != Length) Length = length;
            }
        }

        #region Validation

        /// <summary>
        /// Gets all warnings.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>All warnings.</returns>
        [Browsable(false)]
        public override string GetWarnings(string columnName)
        {
            string warnings = base.GetWarnings(columnName);

            //inlet offset less than zero
            if (string.IsNullOrEmpty(columnName) || columnName == "InletOffset")
            {
                if (InletOffset < 0)
                {
                    warnings += Properties.Resources.LINK_E_INLETOFFSET + Environment.NewLine;
                }
                else if (FromNode != null)
                {
                    //expect max depth as a property
                    if (!(FromNode is Nodes.Outfall))
                    {
                        double maxDepth = (double)FromNode.GetPropertyValue("MaxDepth");

                        // The upstream invert's height above the node invert is compared with
                        // the node's depth.
                        if (UpStreamInvert - FromNode.InvertEl > maxDepth)
                        {
                            warnings += Properties.Resources.LINK_E_LARGEINLETOFFSET + Environment.NewLine;
                        }
                    }
                }
            }

            // remove any trailing newline characters
            warnings = warnings.TrimEnd("\r\n".ToCharArray());

            return (warnings);
        }
        #endregion

        #endregion
    }
}

/*
 * Models a conduit link in a drainage network. Serialized fields hold its length, roughness,
 * offsets, flows, loss coefficients and flap gate, and a lazily created CrossSection holds the
 * cross section that MaxDepth, PipeShape and Geometry1 to Geometry4 read and write through. Most
 * value setters record the old and new value with SetModified and raise OnPropertyChanged, and
 * shape changes also notify the dependent geometry properties. Invert elevations, slope and offset
 * warnings are derived from the offsets, read either as depths above the end node inverts or as
 * absolute elevations depending on the LinkOffsets option of the conduit's scenario, or of the
 * active scenario when it has none. PopulateProperties and PopulateLosses fill the conduit from
 * text tokens, and ConvertTo and Clone build new links from it.
 */
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Links
{
    /// <summary>
    /// The transport links by conduits.
    /// </summary>
    [DataContract]
    public class Conduit : Link
    {
        #region Member variables for serialization

        /// <summary>
        /// Created on first read of Shape, so it is null on a new conduit until then; the
        /// validation indexer reads this field directly to avoid creating it.
        /// </summary>
        [DataMember]
        private CrossSection _shape;

        /// <summary>
        /// Holds the depth while no shape exists or while the shape is NONE; a CrossSection created
        /// by the Shape getter takes this value, which starts at 1.
        /// </summary>
        [DataMember]
        private double _maxDepth = 1;

        /// <summary>
        /// Starts at 400, but when GeometryLink is set any assignment to Length is followed by
        /// UpdateGeometryData, which replaces it with the rounded polyline length.
        /// </summary>
        [DataMember]
        private double _length = 400.0;

        /// <summary>
        /// The default of 0.01 passes the indexer's Roughness check, which only reports values of
        /// zero or less.
        /// </summary>
        [DataMember]
        private double _roughness = 0.01;

        [DataMember]
        private double _inletOffset;

        [DataMember]
        private double _outletOffset;

        [DataMember]
        private double _initialFlow;

        [DataMember]
        private double _maximumFlow;

        [DataMember]
        private double _entryLossCoeff;
        [DataMember]
        private double _exitLossCoeff;
        [DataMember]
        private double _avgLossCoeff;

        [DataMember]
        private YESNO _flapGate;

        [DataMember]
        private double _culvertCode;

        [DataMember]
        private double _upStreamInvert;
        [DataMember]
        private double _downStreamInvert;
        /// <summary>
        /// Plain string behind ConduitShape; nothing in this class reads it together with _shape.
        /// </summary>
        [DataMember]
        private string _conduitShape;
        #endregion

        [DisplayName("Shape")]
        [Description("Edit the geometric properties of the conduit's cross section")]
        [Category("Parameter")]
        [PropertyOrder(20)]
        [WPGEdit]
        public CrossSection Shape
        {
            // Reading Shape can create the cross section, relink it to this conduit and raise a
            // MaxDepth notification, so even a read has side effects.
            get
            {
                if (_shape == null)
                {
                    _shape = new CrossSection();
                    _shape.MaxDepth = _maxDepth;
                }

                // Reassigned on every read, so a shape that came from deserialization or from the
                // setter always points back at this conduit.
                _shape.ParentConduit = this;

                // If the shape's depth was changed on the shape itself, the cached depth is
                // brought in line here and listeners are told that MaxDepth changed.
                if (_maxDepth != _shape.MaxDepth)
                {
                    _maxDepth = _shape.MaxDepth;
                    OnPropertyChanged("MaxDepth");
                }

                return _shape;
            }
            set
            {
                // Only the reference is replaced; _maxDepth catches up with the new shape's depth
                // on the next read of Shape or MaxDepth.
                SetModified(this, "Shape",_shape,value);
                _shape = value;
                // PipeShape and Geometry1 to Geometry4 all read through Shape, so each is notified
                // when the shape object is replaced.
                OnPropertyChanged("Shape");
                OnPropertyChanged("PipeShape");
                OnPropertyChanged("Geometry1");
                OnPropertyChanged("Geometry2");
                OnPropertyChanged("Geometry3");
                OnPropertyChanged("Geometry4");
            }
        }

        [DisplayName("Max. Depth")]
        [Description("Maximum Depth of the conduit's cross section (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(21)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double MaxDepth
        {
            get
            {
                // While the shape is NONE, the cached _maxDepth is kept rather than the shape's
                // depth, so a depth set before a shape is chosen is not lost.
                if (_shape != null && _shape.PipeShape != PipeShape.NONE)
                    _maxDepth = _shape.MaxDepth;
                return _maxDepth;
            }

            set
            {
                // The change is recorded before the field is overwritten so SetModified receives
                // the old depth.
                SetModified(this, "MaxDepth", _maxDepth, value);
                _maxDepth = value;

                // With no shape yet the value waits in _maxDepth and is copied into the
                // CrossSection when the Shape getter first creates it.
                if (_shape != null)
                    _shape.MaxDepth = _maxDepth;


                OnPropertyChanged("MaxDepth");
            }
        }

        [PropertyOrder(22)]
        [Category("Geometry")]
        [DisplayName("Pipe Shape")]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public PipeShape PipeShape
        {
            get
            {
                // Goes through Shape rather than _shape, so reading the pipe shape creates a cross
                // section when none exists.
                return Shape.PipeShape;
            }
            set
            {
                // Notifications below are raised even when the value was already current, because
                // the shape may reset its geometry values.
                if (Shape.PipeShape != value)
                    Shape.PipeShape = value;

                OnPropertyChanged("PipeShape");
                OnPropertyChanged("Geometry1");
                OnPropertyChanged("Geometry2");
                OnPropertyChanged("Geometry3");
                OnPropertyChanged("Geometry4");
            }
        }
        
        [PropertyOrder(23)]
        [Category("Geometry")]
        [DisplayName("Geometry 1")]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public double Geometry1
        {
            get
            {
                return Shape.Geometry1;
            }
            set
            {
                // An unchanged value returns early, so no notification is raised; unlike the
                // parameter setters, these four do not call SetModified.
                if (Shape.Geometry1 == value)
                    return;

                Shape.Geometry1 = value;
                OnPropertyChanged("Geometry1");
            }
        }

        [PropertyOrder(24)]
        [Category("Geometry")]
        [DisplayName("Geometry 2")]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public double Geometry2
        {
            get
            {
                return Shape.Geometry2;
            }
            set
            {
                if (Shape.Geometry2 == value)
                    return;

                Shape.Geometry2 = value;
                OnPropertyChanged("Geometry2");
            }
        }

        [PropertyOrder(25)]
        [Category("Geometry")]
        [DisplayName("Geometry 3")]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public double Geometry3
        {
            get
            {
                return Shape.Geometry3;
            }
            set
            {
                if (Shape.Geometry3 == value)
                    return;
                
                Shape.Geometry3 = value;
                OnPropertyChanged("Geometry3");
            }
        }

        [PropertyOrder(26)]
        [Category("Geometry")]
        [DisplayName("Geometry 4")]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        public double Geometry4
        {
            get
            {
                return Shape.Geometry4;
            }
            set
            {
                if (Shape.Geometry4 == value)
                    return;

                Shape.Geometry4 = value;
                OnPropertyChanged("Geometry4");
            }
        }

        [DisplayName("Length")]
        [Description("Conduit length (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(27)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                SetModified(this, "Length", _length, value);
                // The new length is stored and announced before the geometry check runs.
                _length = value;
                OnPropertyChanged("Length");

                // UpdateGeometryData assigns Length only when the rounded polyline length differs,
                // so the nested call ends after one step; for example setting 350 on a polyline
                // measuring 400.1234 with precision 2 leaves Length at 400.12.
                if (GeometryLink)
                    UpdateGeometryData();

            }
        }

        [DisplayName("Roughness")]
        [Description("Manning's roughness coefficient")]
        [Category("Parameter")]
        [PropertyOrder(28)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double Roughness
        {
            get
            {
                return _roughness;
            }
            set
            {
                SetModified(this, "Roughness", _roughness, value);
                _roughness = value;
                OnPropertyChanged("Roughness");
            }
        }

        [DisplayName("Inlet Offset")]
        [Description("Depth or elevation of the conduit invert above the node" +
            " invert at the inlet end of the conduit (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(29)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double InletOffset
        {
            get
            {
                return _inletOffset;
            }
            set
            {
                SetModified(this, "InletOffset", _inletOffset, value);
                _inletOffset = value;
                OnPropertyChanged("InletOffset");
            }
        }

        [DisplayName("Outlet Offset")]
        [Description("Depth or elevation of the conduit invert above the node " +
            "invert at the outlet end of the conduit (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(30)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double OutletOffset
        {
            get
            {
                return _outletOffset;
            }
            set
            {
                SetModified(this, "OutletOffset", _outletOffset, value);
                _outletOffset = value;
                OnPropertyChanged("OutletOffset");
            }
        }

        [DisplayName("Initial Flow")]
        [Description("Initial flow in the conduit at the start of the simulation (flow units)")]
        [Category("Parameter")]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(31)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double InitialFlow
        {
            get
            {
                return _initialFlow;
            }
            set
            {
                SetModified(this, "InitialFlow", _initialFlow, value);
                _initialFlow = value;
                OnPropertyChanged("InitialFlow");
            }
        }

        [DisplayName("Maximum Flow")]
        [Description("Maximum flow allowed in the conduit" + 
            " (flow units) - use 0 or leave blank if not applicable")]
        [Category("Parameter")]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(32)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double MaximumFlow
        {
            get
            {
                return _maximumFlow;
            }
            set
            {
                SetModified(this, "MaximumFlow", _maximumFlow, value);
                _maximumFlow = value;
                OnPropertyChanged("MaximumFlow");
            }
        }

        [DisplayName("Entry Loss Coeff.")]
        [Description("Head loss coefficient associated with energy losses " +
            "at the entrance of the conduit.")]
        [Category("Parameter")]
        [PropertyOrder(33)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double EntryLossCoeff
        {
            get
            {
                return _entryLossCoeff;
            }
            set
            {
                SetModified(this, "EntryLossCoeff", _entryLossCoeff, value);
                _entryLossCoeff = value;
                OnPropertyChanged("EntryLossCoeff");
            }
        }

        [DisplayName("Exit Loss Coeff.")]
        [Description("Head loss coefficient associated with energy losses" +
            " at the exit of the conduit")]
        [Category("Parameter")]
        [PropertyOrder(34)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double ExitLossCoeff
        {
            get
            {
                return _exitLossCoeff;
            }
            set
            {
                SetModified(this, "ExitLossCoeff", _exitLossCoeff, value);
                _exitLossCoeff = value;
                OnPropertyChanged("ExitLossCoeff");
            }
        }

        [DisplayName("Avg. Loss Coeff.")]
        [Description("Head loss coefficient associated with energy losses" +
            " along the length of the conduit")]
        [Category("Parameter")]
        [PropertyOrder(35)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double AvgLossCoeff
        {
            get
            {
                return _avgLossCoeff;
            }
            set
            {
                SetModified(this, "AvgLossCoeff", _avgLossCoeff, value);
                _avgLossCoeff = value;
                OnPropertyChanged("AvgLossCoeff");
            }
        }

        [DisplayName("Flap Gate")]
        [Description("YES if flap gate exists that prevents backflow through" +
            " the conduit, or NO if no flap gate exists")]
        [Category("Parameter")]
        [PropertyOrder(36)]
        [ShowInAttributeTable]
        public YESNO FlapGate
        {
            get
            {
                return _flapGate;
            }
            set
            {
                SetModified(this, "FlapGate", _flapGate, value);
                _flapGate = value;
                OnPropertyChanged("FlapGate");
            }
        }

        [DisplayName("Culvert Code")]
        [Description("Code number of inlet geometry if conduit is a" +
            " culvert subject to possible inlet flow control -leave blank otherwise")]
        [Category("Parameter")]
        [PropertyOrder(37)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double CulvertCode
        {
            get
            {
                return _culvertCode;
            }
            set
            {
                SetModified(this, "CulvertCode", _culvertCode, value);
                _culvertCode = value;
                OnPropertyChanged("CulvertCode");
            }
        }
        
        /// <summary>
        /// Name of start upstream node.
        /// </summary>
        [DisplayName("From Node")]
        [Description("The name of the from node")]
        [Category("General")]
        [PropertyOrder(4)]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        [MergableProperty(false)]
        public override string FromNodeId
        {
            // Behaviour is that of the base class; the override only carries the display, ordering
            // and import attributes declared above it.
            get
            {
                return base.FromNodeId;
            }
            set
            {
                base.FromNodeId = value;
            }
        }

        /// <summary>
        /// Name of end downstream node.
        /// </summary>
        [DisplayName("To Node")]
        [Description("The name of the destinated node")]
        [Category("General")]
        [PropertyOrder(5)]
        [ShowInAttributeTable]
        [RequiredImportLayer]
        [MergableProperty(false)]
        public override string ToNodeId
        {
            get{ return base.ToNodeId;  }
            set{ base.ToNodeId = value; }
        }

        [Browsable(false)]
        public override double UpStreamInvert
        {
            get
            {
                // In Depth mode the inlet offset is a height above the from node's invert, so the
                // invert elevation is the sum; for example an offset of 0.5 above a node invert of
                // 100 gives 100.5, while in Elevation mode or without a from node the offset
                // itself is returned.
                ScenarioSWMM conduitScenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;
                double bottem = InletOffset;
                if (conduitScenario != null && conduitScenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth && FromNode != null)
                    bottem += FromNode.InvertEl;

                return bottem;
            }

            set
            {
                // The reverse of the getter: with offsets as depths, setting an upstream invert of
                // 101 over a node invert of 100 stores an InletOffset of 1.
                ScenarioSWMM conduitScenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;

                if (conduitScenario != null && conduitScenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth && FromNode != null)
                    value = value - FromNode.InvertEl;

                // Goes through the InletOffset setter, so the change is recorded and notified
                // under InletOffset rather than UpStreamInvert.
                InletOffset =  value;
            }
        }

        [Browsable(false)]
        public override double DownStreamInvert
        {
            get
            {
                // Mirrors UpStreamInvert for the outlet end, using the to node's invert and
                // OutletOffset.
                ScenarioSWMM conduitScenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;
                double bottem = OutletOffset;
                if (conduitScenario != null && conduitScenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth && ToNode != null)
                    bottem += ToNode.InvertEl;

                return bottem;
            }
            set
            {
                // With offsets as depths the to node's invert is subtracted before storing, so a
                // downstream invert of 99 over a node invert of 98 stores an OutletOffset of 1.
                ScenarioSWMM conduitScenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;

                if (conduitScenario != null && conduitScenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth && ToNode != null)
                    value = value - ToNode.InvertEl;
                OutletOffset = value;
            }
        }

        [Category("GIS Attributes")]
        [DisplayName("Slope")]
        [Description("Slope of the conduit.")]
        [PropertyOrder(53)]
        [ReadOnly(true)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double Slope
        {
            get
            {
                // Returns slope as a percentage rounded to four decimals, and 0 when neither
                // branch applies.
                ScenarioSWMM conduitScenario = (Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM;

                double Slope = 0;
                // In Elevation mode both offsets are absolute, so the node inverts are not needed.
                if (conduitScenario != null && conduitScenario.SwmmOptions.LinkOffsets == LinkOffsets.Elevation)
                {
                    // For example inlet 102, outlet 100 and length 400 give 2 times 100 divided by
                    // 400, that is 0.5.
                    Slope = Math.Round((((InletOffset - OutletOffset) * 100) / Length), 4);
                }
                else if (FromNode != null && ToNode != null && Length > 0)
                {
                    // Any mode other than Elevation, including a missing scenario, treats offsets
                    // as depths and adds the node inverts; for example 100 plus 0.5 minus 98 minus
                    // 0 over 400 gives 0.625.
                    double TotalDepth = FromNode.InvertEl + InletOffset - ToNode.InvertEl - OutletOffset;
                    Slope = Math.Round((TotalDepth * 100) / Length, 4);
                }
                return Slope;
            }
        }

        [Category("GIS Attributes")]
        [DisplayName("Conduit Shape")]
        [Browsable(false)]
        [Description("The shape of the conduit pipe.")]
        [PropertyOrder(54)]
        [ReadOnly(true)]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public string ConduitShape
        {
            get { return _conduitShape; }
            set
            {
                // Uses the two-argument SetModified overload, without the owner and property name
                // that the other setters pass.
                SetModified(_conduitShape, value);
                _conduitShape = value;
                OnPropertyChanged("ConduitShape");
            }
        }
        
        public Conduit() { }

        /// <summary>
        /// Populates the conduit class with conduit element values.
        /// </summary>
        /// <param name="parameters">A List of string array containing the parameters of the conduit element.</param>
        public override void PopulateProperties(string[] parameters,List<Tuple<object, object>> childParent)
        {
            // Token order: name, two node identifiers, length, roughness, inlet offset, outlet
            // offset, then optional initial and maximum flow.
            int i = 0;
            try
            {
                // The first token becomes both the display name and NHYD.
                Name = NHYD = parameters[i++]; //Name
                // Node tokens are not resolved here; they are queued in childParent, the second
                // token with the conduit as the second item and the third token with the conduit
                // as the first item.
                childParent.Add(new Tuple<object, object>(parameters[i++],this));
                childParent.Add(new Tuple<object, object>(this,parameters[i++]));
                // Numbers are parsed with the invariant culture, so a period is always the decimal
                // separator whatever the machine settings.
                Length = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                Roughness = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                InletOffset = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                OutletOffset = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                // With only seven tokens the two flows keep their defaults of 0.
                if (parameters.Length > i) InitialFlow = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                if (parameters.Length > i) MaximumFlow = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Populates the conduit losses with conduit loss element values.
        /// </summary>
        /// <param name="parameters">A List of string array containing the parameters of the conduit loss element.</param>
        public void PopulateLosses(string[] parameters)
        {
            // Index 0 is skipped, so the loss values start at the second token: entry, exit and
            // average loss coefficients, then an optional flap gate.
            int i = 1;
            try
            {
                EntryLossCoeff = Convert.ToDouble(parameters[i++]);
                ExitLossCoeff = Convert.ToDouble(parameters[i++]);
                AvgLossCoeff = Convert.ToDouble(parameters[i++]);
                // The parse ignores case, so "yes" and "YES" both match.
                if (parameters.Length > i) FlapGate = (YESNO)Enum.Parse(typeof(YESNO), parameters[i++], true);
            }
            catch(Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
        
        /// <summary>
        /// Converts the current link to another according to the specified type.
        /// </summary>
        /// <param name="type">The new type of the link.</param>
        public override Glyph ConvertTo(Type type)
        {
            Link newLink = null;
            try
            {
                // The new link is created under the same NHYD; type-specific values are copied
                // next, and a type other than the three handled below receives only the common
                // fields.
                newLink = GlyphFactory.CreateGlyphInstance(type, NHYD, null) as Link;

                if (type == typeof(Orifice))
                {
                    ((Orifice)newLink).InletOffset = InletOffset;
                    ((Orifice)newLink).FlapGate = FlapGate;
                }
                else if (type == typeof(Weir))
                {
                    ((Weir)newLink).FlapGate = FlapGate;
                    ((Weir)newLink).InletOffset = InletOffset;
                    ((Weir)newLink).Length = Length;
                }
                else if (type == typeof(Outlet))
                {
                    ((Outlet)newLink).FlapGate = FlapGate;
                    ((Outlet)newLink).InletOffset = InletOffset;
                }

                // If the factory returned no Link, the casts above throw and the catch below logs
                // it, so the method returns null.
                if (newLink != null)
                {
                    newLink.Id = Id;
                    // The new name is the type name plus the old identifier, for example "Weir -
                    // C1" when NHYD is C1.
                    newLink.Name = type.Name + " - " + NHYD;
                    newLink.Tag = Tag;
                    newLink.Description = Description;
                    newLink.Left = Left;
                    newLink.Top = Top;
                    newLink.SystemType = SystemType;
                    // The polyline is copied through the ArcGIS IClone interface so the new link
                    // gets its own geometry instead of sharing this one's.
                    if (Scenario.HasGIS && Geometry != null)
                        newLink.Geometry = (((ESRI.ArcGIS.esriSystem.IClone)Geometry).Clone() as ESRI.ArcGIS.Geometry.IPolyline);
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return newLink;
        }

        /// <summary>
        /// Duplicates this object.
        /// </summary>
        /// <returns></returns>
        public override VALRENOObject Clone()
        {
            // Transect and ShapeCurve are detached before base.Clone runs, so the base copy does
            // not see them.
            var tran = Shape.Transect;
            var shape = Shape.ShapeCurve;
            Shape.Transect = null;
            Shape.ShapeCurve = null;

            var conduit = base.Clone() as Conduit;

            // The same transect and curve instances are then put back on both conduits, so the
            // original and the copy share them.
            Shape.Transect = tran;
            Shape.ShapeCurve = shape;
            conduit.Shape.Transect = tran;
            conduit.Shape.ShapeCurve = shape;

            return conduit;
        }

        /// <summary>
        /// Returns the prefix for the bunch of objects that belong to this object.
        /// </summary>
        /// <returns>string</returns>
        public override string GetDefaultPrefix()
        {
            // Without a scenario no prefix is available and the empty string is returned.
            if(Scenario != null)
                return (Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.ConduitsPrefix;

            return string.Empty;
        }
        
        /// <summary>
        /// Updates the top right corner X, Y and the graphical point list when
        /// an object is a link associated with a continuous feature.
        /// </summary>
        public override void UpdateGeometryData()
        {
            // Only a polyline geometry counts; any other or missing geometry leaves Length
            // unchanged.
            ESRI.ArcGIS.Geometry.IPolyline poline = Geometry as ESRI.ArcGIS.Geometry.IPolyline;

            if (poline != null)
            {
                // The absolute length is rounded to the precision in Settings before comparing, so
                // tiny floating differences do not trigger a Length update.
                double len = Math.Round(Math.Abs(poline.Length),Settings.Singleton.Precision);
                if (len != Length) 
                    Length = len;
            }
        }

        /// <summary>
        /// Checks the warnings when setting up this property. Concrete implementation.
        /// </summary>
        /// <param name="columnName">The column name which may or may not have warnings.</param>
        [Browsable(false)]
        public override string GetWarnings(string columnName)
        {
            // Starts from the base warnings and appends one line per problem; an empty column name
            // runs every check.
            string warn = base.GetWarnings(columnName);

            if (string.IsNullOrEmpty(columnName) || columnName == "OutletOffset")
            {
                // A negative offset skips the height check because of the else-if, so at most one
                // outlet warning is added.
                if (OutletOffset < 0)
                    warn = warn + (Resources.LINK_E_OUTLETOFFSET) + Environment.NewLine;
                else if (ToNode != null && !(ToNode is Outfall))
                {
                    // Outfalls are excluded and the depth is read by property name; for example a
                    // to node with invert 98 and MaxDepth 3 flags a downstream invert of 102 as
                    // above its top of 101.
                    double ToNodeDepth = (double)ToNode.GetPropertyValue("MaxDepth");
                    if (DownStreamInvert > ToNode.InvertEl + ToNodeDepth)
                        warn = warn + (Resources.LINK_E_LARGEOUTLETOFFSET) + Environment.NewLine;
                }
            }
            if (string.IsNullOrEmpty(columnName) || columnName == "InletOffset")
            {
                if (InletOffset < 0)
                    warn = warn + (Resources.LINK_E_INLETOFFSET) + Environment.NewLine;
                else if (FromNode != null && !(FromNode is Outfall))
                {
                    double FromNodeDepth = (double)FromNode.GetPropertyValue("MaxDepth");
                    // Same rule for the inlet end, comparing UpStreamInvert with the from node's
                    // invert plus its MaxDepth.
                    if (UpStreamInvert > FromNode.InvertEl + FromNodeDepth)
                        warn = warn + (Resources.LINK_E_LARGEINLETOFFSET) + Environment.NewLine;
                }
            }

            // The trailing line break of the last warning is removed so the text ends with its
            // last message.
            warn = warn.TrimEnd(new char[] { '\r', '\n' });

            return warn;
        }

        /// <summary>
        /// Executes the validation at the cell level and returns a string
        /// describing the error to be shown on UI.
        /// </summary>
        /// <param name="columnName">Name of the column which may or may not have an error.</param>
        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {
                // Errors build on the base result in the same way as GetWarnings, and an empty
                // column name runs all checks.
                string err = base[columnName];

                if (string.IsNullOrEmpty(columnName) || columnName == "Shape")
                {
                    // This reads _shape directly so that validation does not create a cross
                    // section. A missing or NONE shape counts as an error.
                    if ((_shape == null || _shape.PipeShape == PipeShape.NONE))
                        err = err + (Resources.CONDUIT_E_PIPESHAPE) + Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Roughness" )
                {
                    // A roughness of zero or less is reported; the positive default of 0.01
                    // passes.
                    if ((Roughness <= 0)) err = err + (Resources.CONDUIT_E_ROUGHNESS) + Environment.NewLine;
                }

                // Trailing line breaks are trimmed so that a conduit with no errors returns the
                // base result without an added empty line.
                err = err.TrimEnd(new char[] { '\r', '\n' });

                return err;
            }
        }
    }
}

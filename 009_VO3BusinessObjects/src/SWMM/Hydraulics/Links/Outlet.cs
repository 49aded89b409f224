/*
 * Represents an outlet link whose flow comes either from a functional coefficient and exponent or
 * from a tabular rating curve, as chosen by RatingCurveMethod. The tabular curve is persisted only
 * as an Id and resolved lazily against the owning scenario's RatingCurves list. The inlet offset
 * is stored raw and converted to or from an absolute upstream invert according to the scenario's
 * LinkOffsets setting. Setters record the old and new value with SetModified before assigning and
 * raise OnPropertyChanged afterwards. PopulateProperties builds the object from a split input
 * record, and GetWarnings and the indexer report a missing curve or an out-of-range inlet offset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM.Curves;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Metadata;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Links
{
    ///<summary>
    ///Describes the an outlet link, which is a special type of free or forced outlet
    ///</summary>
    [DataContract]
    public class Outlet : Link
    {
        /// <summary>
        /// Deprecated property provided to prevent data regressions
        /// </summary>
        [DataMember(Name = "_ratingCurve")]
        [Obsolete()]
        [Browsable(false)]
        public RatingCurve DeprecatedRatingCurveOld
        {
            // The getter returns null, so this member serializes with no curve. When
            // deserializing, a curve found under the "_ratingCurve" name is reduced to its Id,
            // which the RatingCurve getter later resolves against the scenario.
            get { return null; }
            set
            {
                if (value != null)
                {
                    _ratingCurveId = value.Id;
                }
            }
        }

        /// <summary>
        /// Stores a reference to the from end node of the outlet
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
            get
            {
                return base.FromNodeId;
            }
            set
            {
                base.FromNodeId = value;
                // The getter adds and the setter subtracts the invert of the same, already changed
                // from node, so InletOffset is written back with its current value apart from
                // floating-point rounding. That runs SetModified and raises the InletOffset
                // notification.
                UpStreamInvert = UpStreamInvert;
            }
        }
        /// <summary>
        /// Stores the offset depth
        /// </summary>
        [DataMember]
        private double _inletOffset;

        /// <summary>
        /// In Depth mode this value is a height above the from node's invert; in any other
        /// LinkOffsets mode UpStreamInvert returns it unchanged as an elevation.
        /// </summary>
        [DisplayName("Inlet Offset")]
        [Description("Depth or elevation of outlet above inlet node invert (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [ShowInAttributeTable]
        [PropertyOrder(20)]
        [VisibleInFormula(true)]
        [RequiredImportLayer]
        public double InletOffset
        {
            get { return _inletOffset; }
            set
            {
                // SetModified is handed the old value before the field changes; every setter in
                // this class keeps this order and raises OnPropertyChanged only after assigning.
                base.SetModified(this, "InletOffset", _inletOffset, value);
                _inletOffset = value;
                OnPropertyChanged("InletOffset");
            }
        }
        [Browsable(false)]
        public override double UpStreamInvert
        {
            get
            {
                // Falls back to the active scenario when the outlet has none. If neither is a
                // ScenarioSWMM, or no from node is set, the raw offset is returned.
                ScenarioSWMM scenario = ((this.Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM);
                double upStreamInvert = InletOffset;
                if (scenario != null)
                {
                    // Example: with LinkOffsets Depth, a from node invert of 100.0 and an
                    // InletOffset of 1.5, the result is 101.5; in any other offset mode it is 1.5.
                    if (scenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth)
                    {
                        if (FromNode != null)
                        {
                            upStreamInvert += FromNode.InvertEl;
                        }
                    }
                }
                return upStreamInvert;
            }
            set
            {
                ScenarioSWMM scenario = ((this.Scenario ?? Scenario.ActiveScenario) as ScenarioSWMM);
                if (scenario != null)
                {
                    if (scenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth)
                    {
                        if (FromNode != null)
                        {
                            // Inverse of the getter: assigning 101.5 with a from node invert of
                            // 100.0 in Depth mode stores an offset of 1.5.
                            value -= FromNode.InvertEl;
                        }
                    }
                }
                // Assigning through InletOffset rather than the field keeps change tracking and
                // the InletOffset notification.
                InletOffset = value;
            }
        }

        /// <summary>
        /// Stores whether a flap gate exists
        /// </summary>
        [DataMember]
        private YESNO _flapGate;

        [DisplayName("Flap Gate")]
        [Description("YES if flap gate exists which prevents backflow through the outlet, or NO if no flap gate exists")]
        [Category("Parameter")]
        [PropertyOrder(21)]
        [ShowInAttributeTable]
        public YESNO FlapGate
        {
            get { return _flapGate; }
            set
            {
                base.SetModified(this, "FlapGate", _flapGate, value);
                _flapGate = value;
                OnPropertyChanged("FlapGate");
            }
        }

        /// <summary>
        /// Stores the method for defining the outlet rating curve
        /// </summary>
        [DataMember]
        private RatingCurveMethod _ratingCurveMethod;

        /// <summary>
        /// Selects which inputs apply. The TABULAR values make PopulateProperties read, and the
        /// validators check, RatingCurve; the FUNCTIONAL values make PopulateProperties read
        /// Coefficient and Exponent.
        /// </summary>
        [DisplayName("Rating Curve")]
        [Description("Method of defining flow (Q) as a function of freeboard depth or head (y) acorss the outlet")]
        [Category("Parameter")]
        [PropertyOrder(22)]
        [ShowInAttributeTable]
        public RatingCurveMethod RatingCurveMethod
        {
            get { return _ratingCurveMethod; }
            set
            {
                base.SetModified(this, "RatingCurveMethod", _ratingCurveMethod, value);
                _ratingCurveMethod = value;
                OnPropertyChanged("RatingCurveMethod");
            }
        }

        /// <summary>
        /// Stores the value of the functional rating curve coefficient
        /// </summary>
        [DataMember]
        private double _coefficient = 10.0f;

        /// <summary>
        /// Defaults to 10. PopulateProperties sets it only for FUNCTIONAL_DEPTH and
        /// FUNCTIONAL_HEAD, so a tabular outlet keeps its default or earlier value.
        /// </summary>
        [DisplayName("Coefficient")]
        [Description("Coefficient (A) for the functional relationship between depth or head and flow rate")]
        [Category("Functional Curve")]
        [PropertyOrder(23)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double Coefficient
        {
            get { return _coefficient; }
            set
            {
                base.SetModified(this, "Coefficient", _coefficient, value);
                _coefficient = value;
                OnPropertyChanged("Coefficient");
            }
        }

        /// <summary>
        /// Stores the value of the functional rating curve exponent
        /// </summary>
        [DataMember]
        private double _exponent = 0.5f;

        /// <summary>
        /// Defaults to 0.5 and, like Coefficient, is read from input only for the functional
        /// methods.
        /// </summary>
        [DisplayName("Exponent")]
        [Description("Exponent (B) used for the functional relationship between depth or head and flow rate")]
        [Category("Functional Curve")]
        [PropertyOrder(24)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double Exponent
        {
            get { return _exponent; }
            set
            {
                base.SetModified(this, "Exponent", _exponent, value);
                _exponent = value;
                OnPropertyChanged("Exponent");
            }
        }

        /// <summary>
        /// Stores the Id of tabular rating curve
        /// </summary>
        [DataMember]
        private Guid _ratingCurveId;

        /// <summary>
        /// stores the tabular rating curve definition
        /// </summary>
        private RatingCurve _ratingCurve;

        /// <summary>
        /// The reference field is not a data member, so only _ratingCurveId survives serialization;
        /// the getter rebuilds the reference from it on demand.
        /// </summary>
        [DisplayName("Curve")]
        [Description("Rating curve that relates outflow to either depth or head")]
        [Category("Tabular Curve")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("RatingCurves", true, true)]
        [PropertyOrder(40)]
        [ShowInAttributeTable("ToStringProperty")]
        public RatingCurve RatingCurve
        {
            get
            {
                // A cached curve that is no longer in the scenario's RatingCurves list is dropped,
                // and the list is then searched for the stored Id. If no curve matches, the result
                // is null; without a scenario the cached reference is returned as it is.
                if (_ratingCurve != null && this.Scenario != null && (this.Scenario as ScenarioSWMM).RatingCurves.IndexOf(_ratingCurve) == -1) _ratingCurve = null;
                if (_ratingCurve == null && this.Scenario != null)
                {
                    foreach (RatingCurve _tempCurve in (this.Scenario as ScenarioSWMM).RatingCurves)
                    {
                        if (_tempCurve.Id == _ratingCurveId)
                        {
                            _ratingCurve = _tempCurve;
                            break;
                        }
                    }
                }

                return _ratingCurve;
            }
            set
            {
                // Compares with the resolved getter value, so assigning the curve already in
                // effect records no change and raises no notification.
                if (this.RatingCurve == value) return;
                base.SetModified(this, "RatingCurve", _ratingCurve, value);
                _ratingCurve = value;
                // Keeps the serialized Id in step with the reference so the getter resolves the
                // same curve later.
                _ratingCurveId = value == null ? Guid.Empty : value.Id;
                OnPropertyChanged("RatingCurve");
            }
        }

        /// <summary>
        /// Stores the upstream invert
        /// </summary>
        [DataMember]
        private double _upStreamInvert;

        /// <summary>
        /// Stores the width of the outlet (if it's a rectangle)
        /// </summary>
        [DataMember]
        private double _width;

        [Category("GIS Attributes")]
        [Description("The width of the outlet")]
        [PropertyOrder(52)]
        [NumberRange(0, 9999, 0, 5)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double Width
        {
            get { return _width; }
            set
            {
                // Uses the two-argument SetModified overload without a property name, as Height
                // does.
                base.SetModified(_width, value);
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Stores the height of the outlet (if it's a rectangle)
        /// </summary>
        [DataMember]
        private double _height;

        [Category("GIS Attributes")]
        [Description("The height of the outlet")]
        [PropertyOrder(53)]
        [NumberRange(0, 9999, 0, 5)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double Height
        {
            get { return _height; }
            set
            {
                base.SetModified(_height, value);
                _height = value;
                OnPropertyChanged("Height");
            }
        }
        public Outlet() { }

        /// <summary>
        /// Reads tokens in order: name, from node, to node, inlet offset and rating method. Then
        /// comes either a curve name or a coefficient and exponent, and finally an optional flap
        /// gate value.
        /// </summary>
        public override void PopulateProperties(string[] parameters, List<Tuple<dynamic, dynamic>> childParent)
        {
            int i = 0;
            try
            {
                // The first token sets both Name and NHYD.
                Name = NHYD = parameters[i++];

                // Node references are not resolved here: the from node id is paired as (id,
                // outlet) and the to node id as (outlet, id) in childParent.
                childParent.Add(new Tuple<dynamic, dynamic>(parameters[i++], this));
                childParent.Add(new Tuple<dynamic, dynamic>(this, parameters[i++]));

                InletOffset = Convert.ToDouble(parameters[i++]);

                // Slashes become underscores and case is ignored, so "tabular/depth" parses as
                // TABULAR_DEPTH.
                RatingCurveMethod = (RatingCurveMethod)Enum.Parse(typeof(RatingCurveMethod), parameters[i++].Replace('/', '_'), true);

                // The tokens consumed depend on the method: one for tabular, two for functional
                // and none for any other value. That count decides where the optional flap gate
                // token is looked for.
                switch (RatingCurveMethod)
                {
                    case RatingCurveMethod.TABULAR_DEPTH:
                    case RatingCurveMethod.TABULAR_HEAD:
                        // The curve is looked up or created by name in the outlet's scenario and
                        // assigned through the setter, which also stores its Id.
                        RatingCurve = (BaseCurve.GetOrCreate(parameters[i++], typeof(RatingCurve), Scenario as ScenarioSWMM)) as RatingCurve;
                        break;
                    case RatingCurveMethod.FUNCTIONAL_DEPTH:
                    case RatingCurveMethod.FUNCTIONAL_HEAD:
                        Coefficient = Convert.ToDouble(parameters[i++]);
                        Exponent = Convert.ToDouble(parameters[i++]);
                        break;
                }

                // The flap gate is read only when a token remains; otherwise the current value is
                // kept.
                if (parameters.Length > i) FlapGate = (YESNO)Enum.Parse(typeof(YESNO), parameters[i++], true);
            }
            catch (Exception exc)
            {
                // A missing token, an unparsable number or an unknown enum name ends parsing here.
                // The exception is logged at debug level and not rethrown, and properties set
                // before it keep their values.
                Logger.Log.Debug(exc);
            }
        }

        /// <summary>
        /// Runs base.Clone while _ratingCurve is null, so the clone does not receive the reference
        /// through that copy. The field is then restored, and the clone gets the same curve
        /// instance through its setter, which also sets the clone's Id. State is saved first and
        /// written back last so this outlet's State after cloning equals what it was before.
        /// </summary>
        public override VALRENO.VALRENOObject Clone()
        {
            dynamic state = this.State;
            RatingCurve curve = _ratingCurve;
            _ratingCurve = null;
            Outlet clone = (Outlet)base.Clone();
            _ratingCurve = curve;
            clone.RatingCurve = curve;
            this.State = state;
            return clone;
        }

        /// <summary>
        /// Converts outlet to given type
        /// </summary>
        /// <param name="type">Converting type</param>
        /// <returns>New instance of converted outlet</returns>
        public override VO3.BusinessObjects.Glyph ConvertTo(Type type)
        {
            Link link = null;

            try
            {
                // The new link takes NHYD as its id string. For Conduit, Weir and Orifice the
                // inlet offset and flap gate are carried over; any other target type gets only the
                // shared fields below.
                link = GlyphFactory.CreateGlyphInstance(type, NHYD) as Link;

                if (type == typeof(Conduit))
                {
                    ((Conduit)link).InletOffset = this.InletOffset;
                    ((Conduit)link).FlapGate = this.FlapGate;
                }
                else if (type == typeof(Weir))
                {
                    ((Weir)link).FlapGate = this.FlapGate;
                    ((Weir)link).InletOffset = this.InletOffset;
                }
                else if (type == typeof(Orifice))
                {
                    ((Orifice)link).FlapGate = this.FlapGate;
                    ((Orifice)link).InletOffset = this.InletOffset;
                }

                if (link != null)
                {
                    // The converted link keeps this outlet's Id. For example, converting "OR1" to
                    // Weir gives the name "Weir - OR1".
                    link.Id = Id;
                    link.Name = type.Name + " - " + this.NHYD;
                    link.Tag = Tag;
                    link.Description = Description;
                    link.Left = Left;
                    link.Top = Top;
                    link.SystemType = SystemType;

                    if (this.Scenario.HasGIS && Geometry != null)
                    {
                        // The polyline is copied through IClone so the two links do not share one
                        // geometry object.
                        link.Geometry =
                            ((ESRI.ArcGIS.esriSystem.IClone)this.Geometry).Clone() as ESRI.ArcGIS.Geometry.IPolyline;
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed; the return value is then null or a link
                // populated only up to the failing step.
                Logger.Log.Debug(exc);
            }

            return link;
        }

        ///<summary>
        ///Given a ScenarioHydraulics, this return the default ID string for the node.  This will return only
        ///the prefix ID string, without any ID numbering.
        ///</summary>
        ///<returns></returns>
        public override string GetDefaultPrefix()
        {
            // Outlets take the scenario's RegulatorsPrefix; without a scenario the prefix is
            // empty.
            if (this.Scenario != null)
            {
                return (this.Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.RegulatorsPrefix;
            }

            return string.Empty;
        }

        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {

                string _warnings = string.Empty;

                // A null or empty column name means all columns are checked. A message appears
                // only when a tabular method has no resolvable curve.
                if (string.IsNullOrEmpty(columnName) || columnName == "RatingCurve")
                {
                    if (this.RatingCurveMethod == RatingCurveMethod.TABULAR_DEPTH
                        || this.RatingCurveMethod == RatingCurveMethod.TABULAR_HEAD)
                    {
                        if (RatingCurve == null)
                        {
                            _warnings += VO3.BusinessObjects.Properties.Resources.OUTLET_E_RATINGCURVES + Environment.NewLine;
                        }
                    }
                }

                // Strips the trailing line break, so a single warning has no newline and no
                // warnings give an empty string.
                _warnings = _warnings.TrimEnd("\r\n".ToCharArray());

                return _warnings;
            }
        }

        public override string GetWarnings(string columnName)
        {
            string _warnings = string.Empty;
            if (string.IsNullOrEmpty(columnName) || columnName == "RatingCurve")
            {
                // The curve check gives the same message as the indexer; unlike the indexer, this
                // method also checks the inlet offset below.
                if (RatingCurve == null)
                {
                    if (this.RatingCurveMethod == RatingCurveMethod.TABULAR_DEPTH
                        || this.RatingCurveMethod == RatingCurveMethod.TABULAR_HEAD)
                    {
                        _warnings += VO3.BusinessObjects.Properties.Resources.OUTLET_E_RATINGCURVES + Environment.NewLine;
                    }
                }
            }

            // A negative offset is reported on its own. Otherwise the upstream invert's height above
            // the from node's invert is compared with the from node's MaxDepth. Outfall nodes and a
            // missing from node are skipped.
            if (string.IsNullOrEmpty(columnName) || columnName == "InletOffset")
            {
                if (this.InletOffset < 0)
                {
                    _warnings += VO3.BusinessObjects.Properties.Resources.LINK_E_INLETOFFSET + Environment.NewLine;
                }
                else if (this.FromNode != null && !(this.FromNode is Outfall))
                {
                    // MaxDepth is read by name and unboxed, so the property value must be a
                    // double.
                    double fromNodeMDepth = (double)this.FromNode.GetPropertyValue("MaxDepth");
                    // Example in Depth mode: a from invert of 100.0, an InletOffset of 3.0 and a
                    // MaxDepth of 2.5 give 103.0 - 100.0 = 3.0 > 2.5, so the warning is added. In
                    // elevation mode, an offset of 101.0 over the same invert gives 1.0 and
                    // passes.
                    if (this.UpStreamInvert - this.FromNode.InvertEl > fromNodeMDepth)
                    {
                        _warnings += VO3.BusinessObjects.Properties.Resources.LINK_E_LARGEINLETOFFSET + Environment.NewLine;
                    }
                }
            }

            _warnings = _warnings.TrimEnd("\r\n".ToCharArray());

            return _warnings;
        }
    }
}

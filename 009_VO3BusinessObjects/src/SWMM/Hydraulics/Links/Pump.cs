/*
 * Represents a pump link holding a pump curve, an ON/OFF initial status and the inlet-node depths
 * at which it starts and stops. Unlike the outlet's curve, the pump curve object itself is the
 * serialized member, with no Id lookup. Setters record the change with SetModified before
 * assigning and then raise OnPropertyChanged. PopulateProperties fills the pump from a split input
 * record, Clone shares the curve instance with the copy, and ConvertTo builds another link type
 * carrying only the common link fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM.Curves;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Links
{
    ///<summary>
    ///Describes a pump link, which is an active device that transfers water from 
    ///a lower elevation to a higher elevation
    ///</summary>
    [DataContract]
    public class Pump : Link
    {
        ///<summary>
        ///Stores the pump curve
        ///</summary>
        [DataMember]
        private PumpCurve _pumpCurve;

        [DisplayName("Pump Curve")]
        [Description("Name of the Pump Curve which contains the pump's operating data -use * for an Ideal pump")]
        [Category("Parameter")]
        [VO3.BusinessObjects.CustomEditors.ComboBoxEdit("PumpCurves", true, true)]
        [PropertyOrder(20)]
        [ShowInAttributeTable("ToStringProperty")]
        public PumpCurve PumpCurve
        {
            get { return _pumpCurve; }
            set
            {
                // Both change tracking and the notification use the name "PumpCurveCollection",
                // not "PumpCurve".
                base.SetModified(this, "PumpCurveCollection", _pumpCurve, value);
                _pumpCurve = value;
                OnPropertyChanged("PumpCurveCollection");
            }
        }

        ///<summary>
        ///Stores the pump's ON/OFF initial status
        ///</summary>
        [DataMember]
        private ONOFF _initialStatus;

        [DisplayName("Initial Status")]
        [Description("Statis of the pump (ON/OFF) at the start of the simulation")]
        [Category("Parameter")]
        [PropertyOrder(21)]
        [ShowInAttributeTable]
        public ONOFF InitialStatus
        {
            get { return _initialStatus; }
            set
            {
                // SetModified is given "Initial Status" with a space, while the notification uses
                // "InitialStatus".
                base.SetModified(this, "Initial Status", _initialStatus, value);
                _initialStatus = value;
                OnPropertyChanged("InitialStatus");
            }
        }

        ///<summary>
        ///Stores the depth at inlet node when pump turns on
        ///</summary>
        [DataMember]
        private double _startupDepth;

        [DisplayName("Startup Depth")]
        [Description("depth at inlet node when pump turns on (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(22)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double StartupDepth
        {
            get { return _startupDepth; }
            set
            {
                base.SetModified(this, "StartupDepth", _startupDepth, value);
                _startupDepth = value;
                OnPropertyChanged("StartupDepth");
            }
        }

        ///<summary>
        ///Stores the depth at inlet node when pump turns off
        ///</summary>
        [DataMember]
        private double _shutoffDepth;

        [DisplayName("Shutoff Depth")]
        [Description("depth at inlet node when pump shuts off (m or ft)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1000000, 0)]
        [PropertyOrder(23)]
        [ShowInAttributeTable]
        [VisibleInFormula(true)]
        public double ShutoffDepth
        {
            get { return _shutoffDepth; }
            set
            {
                base.SetModified(this, "ShutoffDepth", _shutoffDepth, value);
                _shutoffDepth = value;
                OnPropertyChanged("ShutoffDepth");
            }
        }

        public Pump() { }

        /// <summary>
        /// Reads name, inlet node, outlet node and curve name. Then come up to three optional
        /// tokens: initial status, startup depth and shutoff depth, each read only if present.
        /// </summary>
        public override void PopulateProperties(string[] parameters, List<Tuple<dynamic, dynamic>> childParent)
        {
            int i = 0;
            try
            {
                Name = NHYD = parameters[i++];

                // Node ids are recorded as (from id, pump) and (pump, to id) pairs rather than
                // resolved here.
                childParent.Add(new Tuple<dynamic, dynamic>(parameters[i++], this));
                childParent.Add(new Tuple<dynamic, dynamic>(this, parameters[i++]));

                // The curve is looked up or created by name in the pump's scenario.
                PumpCurve = BaseCurve.GetOrCreate(parameters[i++], typeof(PumpCurve), Scenario as ScenarioSWMM) as PumpCurve;

                // Enum.Parse here is case-sensitive, so "ON" parses but "on" throws and ends
                // parsing.
                if (parameters.Length > i) InitialStatus = (ONOFF)Enum.Parse(typeof(ONOFF), parameters[i++]);
                // With the invariant culture, "2.5" reads as 2.5 whatever the machine's locale.
                if (parameters.Length > i) StartupDepth = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
                if (parameters.Length > i) ShutoffDepth = Convert.ToDouble(parameters[i++], CultureInfo.InvariantCulture);
            }
            catch (Exception exc)
            {
                // Failures are logged at debug level and swallowed; values set before the failing
                // token remain.
                Logger.Log.Debug(exc);
            }
        }


        /// <summary>
        /// Same pattern as in Outlet: base.Clone runs with the curve field cleared, then both this
        /// pump and the clone hold the same curve instance, and State is restored last.
        /// </summary>
        public override VALRENO.VALRENOObject Clone()
        {
            dynamic state = this.State;
            PumpCurve curve = _pumpCurve;
            _pumpCurve = null;
            Pump clone = (Pump)base.Clone();
            _pumpCurve = curve;
            clone.PumpCurve = curve;
            this.State = state;
            return clone;
        }

        /// <summary>
        /// Converts pump to given type
        /// </summary>
        /// <param name="type">Converting type</param>
        /// <returns>New instance of converted pump</returns>
        public override VO3.BusinessObjects.Glyph ConvertTo(Type type)
        {
            Link link = null;

            try
            {
                // No pump-specific values are copied. The new link keeps this pump's Id and takes
                // a name such as "Conduit - P1".
                if ((link = GlyphFactory.CreateGlyphInstance(type, NHYD) as Link) != null)
                {
                    link.Id = Id;
                    link.Name = type.Name + " - " + this.NHYD;
                    link.Tag = Tag;
                    link.Description = Description;
                    link.Left = Left;
                    link.Top = Top;
                    link.SystemType = SystemType;

                    if (this.Scenario.HasGIS && Geometry != null)
                    {
                        link.Geometry =
                            ((ESRI.ArcGIS.esriSystem.IClone)this.Geometry).Clone() as ESRI.ArcGIS.Geometry.IPolyline;
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed, returning null or a partly populated link.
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
            if (this.Scenario != null)
            {
                // Pumps use the scenario's PumpsPrefix; without a scenario the prefix is empty.
                return (this.Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.PumpsPrefix;
            }

            return string.Empty;
        }

    }
}

/*
 * Extends the routing channel with a compound mode, in which the main channel and the flood plain
 * can be routed separately, and with a divider value. The flood-plain length is shown in the grid
 * only while compound mode is on. Each parameter builder takes the base array and adds the divider
 * to the end. The full-channel builder also puts FpLgth at slot 5.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Schema;
using W = System.Windows.Controls.WpfPropertyGrid.PropertyOrderAttribute;
using WpfPropertyGrid = System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.Otthymo.Route
{
    /// <summary>
    /// Serialized as "Channel3".
    /// </summary>
    [DataContract(Name = "Channel3")]
    public class CompoundChannel : RouteChannel
    {
        #region Field

        /// <summary>
        /// Compound routing is on by default.
        /// </summary>
        [DataMember]
        private bool _useCompoundChannelAlgorithm = true;
        /// <summary>
        /// Divider starts at 1, which is the lower end of its allowed range.
        /// </summary>
        [DataMember]
        private double _channeldivider = 1;

        #endregion


        #region Properties

        [PropertyOrder(10)]
        [VisibleInFormula(true)]
        [Category("General")]
        [DisplayName("Compound Mode")]
        [Description("With compound mode, routing will be done separately for main channel and flood plain when water level exceeds main channel level.")]
        [ShowInAttributeTable]
        [Browsable(true)]
        public virtual bool UseCompoundChannelAlgorithm
        {
            get { return _useCompoundChannelAlgorithm; }
            set
            {
                // Setting the same value again is ignored, so no change entry is recorded; no
                // property-changed event is raised for this property.
                if (_useCompoundChannelAlgorithm == value) return;
                SetModified(this, "UseCompoundChannelAlgorithm", _useCompoundChannelAlgorithm, value);
                _useCompoundChannelAlgorithm = value;
            }
        }

        /// <summary>
        /// Shown in metres or feet using a factor of 3.2808399. Whether it appears at all is
        /// controlled by GetPropertiesAndBrowsables.
        /// </summary>
        [PropertyOrder(20)]
        [VisibleInFormula(true)]
        [Category("Parameter")]
        [DisplayName("FPLGTH")]
        [Description("Length of Channel (flood plain).")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0001, 100000000,1)]
        [Browsable(true)]
        [ShowInAttributeTable]
        public override decimal FpLgth
        {
            get { return base.FpLgth; }
            set { base.FpLgth = value;}
        }

        [DisplayName("Cross Section")]
        public override ObservableCollection<DistanceElevation> DistanceElevationTable
        {
                get { return base.DistanceElevationTable; }
            set{ base.DistanceElevationTable = value;}
        }

       
        //Channel divider
        [PropertyOrder(26)]
        [VisibleInFormula(true)]
        [Category("Parameter")]
        [DisplayName("Divider")]
        [Description("Number of lines in Travel Time Table.")]
        [NumberRange(1, 500, 1)]
        [Browsable(true)]
        [ShowInAttributeTable]
        public virtual double ChannelDivider
        {
            get { return _channeldivider; }
            // Logs the change, stores the value and then notifies, with no check for an unchanged
            // value.
            set { SetModified(this,"ChannelDivider",_channeldivider, value); _channeldivider = value;OnPropertyChanged("ChannelDivider"); }

        }

        #endregion


        /// <summary>
        /// The base array must have at least six entries, or writing slot 5 throws.
        /// </summary>
        public override float[] GenerateParameters()
        {
            var baseParameters= base.GenerateParameters();

            // Slot 5 of the base array is replaced by the flood-plain length before the divider is
            // added.
            baseParameters[5] = (float) FpLgth;
            
            var res = baseParameters.ToList();
            // The divider always goes last, so the array is one entry longer than the base array.
            // For example, 30 base values become 31.
            res.Add((float)ChannelDivider);

            return res.ToArray();
            
        }

        /// <summary>
        /// The flood-plain and main-channel arrays both add the divider to the end, in the same way
        /// as the full array.
        /// </summary>
        public override float[] GenerateParametersFloodPlain()
        {
            var otthymosList = base.GenerateParametersFloodPlain().ToList();
            otthymosList.Add((float)ChannelDivider);
            return otthymosList.ToArray();
        }
        public override float[] GenerateParametersMainChannel()
        {
            var otthymosList = base.GenerateParametersMainChannel().ToList();
            otthymosList.Add((float)ChannelDivider);
            return otthymosList.ToArray();
        }
        /// <summary>
        /// A null base result is replaced by an empty dictionary. The base dictionary must not
        /// already hold these two keys, because Add throws on a duplicate.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            var propVsBrowsable = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            // FpLgth is browsable only while compound mode is on, and the roughness segment table
            // is always hidden.
            propVsBrowsable.Add(GetPropertyName(() => FpLgth), UseCompoundChannelAlgorithm);
            propVsBrowsable.Add(GetPropertyName(() => RoughnessSegmentTable), false);
            return propVsBrowsable;
        }
    }
}

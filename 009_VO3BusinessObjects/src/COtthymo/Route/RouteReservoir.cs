/*
 * Extends the base reservoir routing glyph with an effective hydraulic conductivity, a charted
 * discharge-storage editor, hidden removal efficiencies and its own result types.
 * GenerateParameters starts from the base parameter array, then patches and extends it with
 * upstream run sequences, the conductivity, and the inflow and overflow flags.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.COtthymo.Route
{
    [DataContract]
    public class RouteReservoir : Otthymo.Route.RouteReservoir
    {
        #region Reservoir Properties

        /// <summary>
        /// Gets or sets the discharge storage.
        /// </summary>
        /// <value>
        /// The discharge storage.
        /// </value>
        [CollectionEditor("Discharge Storage Editor", 0, "", false, "", "", "", false, true, MaxRows = 100, DisplayChart = true, ChartTitle = "Route Reservoir", ChartXAxis = "Storage", ChartYAxis = "Discharge", SortedColumnName = "Discharge")]
        public override ObservableCollection<DischargeStorage> DischargeStorage
        {
            // Only the editor attribute is added; storage stays in the base property. The editor
            // allows at most 100 rows, charts discharge against storage and sorts by discharge.
            get => base.DischargeStorage;
            set => base.DischargeStorage = value;
        }
        #endregion

        #region Parameters

        /// <summary>
        /// Defaults to 0 mm/day until set.
        /// </summary>
        [DataMember]
        private decimal _effective_k = 0.0M;

        [Category("Soil")]
        [DisplayName("K")]
        [Description("Effective Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(28)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal EffectiveK
        {
            get
            {
                return _effective_k;
            }
            set
            {
                SetModified(this, "EffectiveK", _effective_k, value);

                _effective_k = value;
                OnPropertyChanged("EffectiveK");
            }
        }
        #endregion

        #region Water Quality

        [Browsable(false)]
        public override double TSSRemovalEfficiency { get => base.TSSRemovalEfficiency; set => base.TSSRemovalEfficiency = value; }
        [Browsable(false)]
        public override double TPRemovalEfficiency { get => base.TPRemovalEfficiency; set => base.TPRemovalEfficiency = value; }
        #endregion
        #region Results
        public override Array ResultTypes => Enum.GetValues(typeof(ContinuousOtthymoRouteReservoirResultType));

        #endregion

        /// <summary>
        /// The base array must hold at least four entries, since slots 1 to 3 are overwritten.
        /// </summary>
        public override float[] GenerateParameters()
        {
            var param = base.GenerateParameters();
            var hydGlyph = this.NearestUpstreamGenerateHyd();
            // When no upstream hydrograph-generating glyph is found, slot 1 keeps the base value.
            // Slot 2 likewise keeps it when there are no parents; otherwise only the first parent
            // is used.
            if (hydGlyph != null)
                param[1] = hydGlyph.RunSequence;
            if (ParentGlyphs.Count > 0)
                param[2] = ParentGlyphs[0].RunSequence;
            param[3] = (float)EffectiveK;
            // The list copy is needed in order to append. InflowType is added as an integer and
            // SimulateOverflow as 1 or 0, so the result is two entries longer than the base array.
            var parameter = param.ToList();
            //Integer number
            parameter.Add(InflowType);
            //Boolean number
            parameter.Add(SimulateOverflow ? 1 : 0);

            return parameter.ToArray();
        }
    }
}

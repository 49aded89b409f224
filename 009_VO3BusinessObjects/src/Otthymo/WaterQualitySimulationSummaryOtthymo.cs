/*
 * Extends the Otthymo result row with water-quality figures for TSS and total phosphorus: average,
 * overflow, underdrain and outflow concentrations and loadings. Each value is a serialized float
 * with a display name, a description and unit metadata. The concentrations reuse the units of the
 * parent's TSSC and TPPC, TSS loadings those of TSSL and phosphorus loadings those of TPPL.
 */
using System.Runtime.Serialization;
using VALRENO.Common.Metadata;
using System.ComponentModel;

namespace VO3.BusinessObjects.Otthymo
{
    [DataContract]
    public class WaterQualitySimulationSummaryOtthymo : SimulationSummaryOtthymo
    {
        [DataMember]
        [DisplayName("TSSAvgC")]
        [Description("TSS Average  Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TSSAvgC { get; set; }


        /// <summary>
        /// The display name uses TPP, but the property and its serialized member name use TP; the
        /// data contract follows the property name, so renaming these properties changes the stored
        /// member names.
        /// </summary>
        [DataMember]
        [DisplayName("TPPAvgC")]
        [Description("Total Phosphorous Average  Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TPAvgC { get; set; }

        [DataMember]
        [DisplayName("TSSOverflowC")]
        [Description("TSS Overflow  Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TSSOverflowC { get; set; }

        [DataMember]
        [DisplayName("TPPOverflowC")]
        [Description("Total Phosphorous Overflow  Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TPOverflowC { get; set; }


        [DataMember]
        [DisplayName("TSSUnderdrainflowC")]
        [Description("TSS Underdrain Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TSSUnderdrainflowC { get; set; }

        [DataMember]
        [DisplayName("TPPUnderdrainflowC")]
        [Description("Total Phosphorous Underdrain Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TPUnderdrainflowC { get; set; }

        [DataMember]
        [DisplayName("TSSOutflowC")]
        [Description("TSS Outflow Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TSSOutflowC { get; set; }

        [DataMember]
        [DisplayName("TPPOutflowC")]
        [Description("Total Phosphorous Outflow Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TPOutflowC { get; set; }


        /// <summary>
        /// TSS loadings are in Kg and phosphorus loadings in g on the metric side, matching TSSL
        /// and TPPL in the parent.
        /// </summary>
        [DataMember]
        [DisplayName("TSSAvgL")]
        [Description("TSS Average Loading")]
        [PropertyUnits("Kg", "lb", 2.20462262)]
        public float TSSAvgL { get; set; }


        [DataMember]
        [DisplayName("TPPAvgL")]
        [Description("Total Phosphorous Average Loading")]
        [PropertyUnits("g", "lb", 0.0022046226218)]
        public float TPAvgL { get; set; }


        [DataMember]
        [DisplayName("TSSOverflowL")]
        [Description("TSS Overflow Loading")]
        [PropertyUnits("Kg", "lb", 2.20462262)]
        public float TSSOverflowL { get; set; }


        [DataMember]
        [DisplayName("TPPOverflowL")]
        [Description("Total Phosphorous Overflow Loading")]
        [PropertyUnits("g", "lb", 0.0022046226218)]
        public float TPOverflowL { get; set; }


        [DataMember]
        [DisplayName("TSSUnderdrainflowL")]
        [Description("TSS Underdrain  Loading")]
        [PropertyUnits("Kg", "lb", 2.20462262)]
        public float TSSUnderdrainflowL { get; set; }


        [DataMember]
        [DisplayName("TPPUnderdrainflowL")]
        [Description("Total Phosphorous Underdrain  Loading")]
        [PropertyUnits("g", "lb", 0.0022046226218)]
        public float TPUnderdrainflowL { get; set; }


        [DataMember]
        [DisplayName("TSSOutflowL")]
        [Description("TSS Outflow Loading")]
        [PropertyUnits("Kg", "lb", 2.20462262)]
        public float TSSOutflowL { get; set; }


        [DataMember]
        [DisplayName("TPPOutflowL")]
        [Description("Total Phosphorous Outflow Loading")]
        [PropertyUnits("g", "lb", 0.0022046226218)]
        public float TPOutflowL { get; set; }

        /// <summary>
        /// Sets nothing itself; every figure stays 0 until assigned through its property.
        /// </summary>
        public WaterQualitySimulationSummaryOtthymo(BusinessObjects.Interfaces.IRunSimulationSummary run)
            : base(run)
        {

        }

    }
}

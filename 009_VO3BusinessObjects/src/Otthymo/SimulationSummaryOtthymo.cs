/*
 * Holds one result row of an Otthymo simulation and formats it as fixed-width text. Each float is
 * serialized through the data contract and labelled for display with metric and imperial units.
 * The two detail methods read the owning run's ScenarioOtthymo and apply its conversion factors to
 * area, flow, runoff volume and, for channels, depth and velocity before printing.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using VO3.BusinessObjects.Interfaces;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.Otthymo
{
    [DataContract]
    public class SimulationSummaryOtthymo : SimulationSummary
    {

        [DataMember]
        [DisplayName("AREA")]
        [PropertyUnits("ha", "acres")]
        public float AREA { get; set; }

        [DataMember]
        [DisplayName("PKFW")]
        [Description("Peak Flow")]
        [PropertyUnits("m³/s", "ft³/s")]
        public float PKFW { get; set; }

        [DataMember]
        [DisplayName("TP [hr]")]
        public float TP { get; set; }

        /// <summary>
        /// Serialized under the member name ROIN, not RV, so renaming the property keeps the
        /// contract while changing Name alters it.
        /// </summary>
        [DataMember(Name="ROIN")]
        [DisplayName("RV")]
        [Description("Runoff Volume")]
        [PropertyUnits("mm", "in")]
        public float RV { get; set; }

        [DataMember]
        [DisplayName("DWF")]
        [PropertyUnits("m³/s", "ft³/s")]
        public float DWF { get; set; }

        /// <summary>
        /// Hidden from the property grid but still serialized.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public int END { get; set; }


        [DataMember]
        [DisplayName("TSSC")]
        [Description("Total suspended solids Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TSSC { get; set; }


        [DataMember]
        [DisplayName("TPPC")]
        [Description("Total Phosphorous  Concentration")]
        [PropertyUnits("mg/l", "lb/gal", 0.0000083454)]
        public float TPPC { get; set; }


        [DataMember]
        [DisplayName("TSSL")]
        [Description("Total suspended solids  Loading")]
        [PropertyUnits("Kg", "lb", 2.20462262)]
        public float TSSL { get; set; }


        [DataMember]
        [DisplayName("TPPL")]
        [Description("Total Phosphorous  Loading")]
        [PropertyUnits("g", "lb", 0.0022046226218)]
        public float TPPL { get; set; }

        public SimulationSummaryOtthymo(IRunSimulationSummary run)
            : base(run)
        {

        }

        public string GetChannelDetailString(float maxDepth, float maxVelocity)
        {
            // Returns an empty string when the run's scenario is not a ScenarioOtthymo.
            ScenarioOtthymo scenario = this.Run.Scenario as ScenarioOtthymo;
            if (scenario == null) return string.Empty;
            // Each number gets two decimals and is left-padded to 7 characters; NHYD uses at least
            // four digits padded to 6, so 12 prints as "(  0012)". Area, flow, depth and velocity
            // are divided by the scenario factors, RV is multiplied and TP is printed as stored.
            // With a non-Imperial unit an AREA of 24.71 prints as 10.00.
            return string.Format("({0}) {1}  {2} {3}{4}   {5}   {6}",
                this.NHYD.ToString("0000").PadLeft(6), (AREA / scenario.AreaConversionFactor).ToString("F2").PadLeft(7), (PKFW / scenario.FlowConversionFactor).ToString("F2").PadLeft(7),
                TP.ToString("F2").PadLeft(7), (RV * scenario.RainfallConversionFactor).ToString("F2").PadLeft(7),
                (maxDepth / scenario.DepthConversionFactor).ToString("F2").PadLeft(7), (maxVelocity / scenario.DepthConversionFactor).ToString("F2").PadLeft(7));
        }

        public string GetJunctionDetailString()
        {
            ScenarioOtthymo scenario = this.Run.Scenario as ScenarioOtthymo;
            if (scenario == null) return string.Empty;
            // Same first five columns as the channel line, without depth and velocity.
            return string.Format("({0}) {1}  {2} {3}  {4}",
                this.NHYD.ToString("0000").PadLeft(6), (AREA / scenario.AreaConversionFactor).ToString("F2").PadLeft(7), (PKFW / scenario.FlowConversionFactor).ToString("F2").PadLeft(7),
                TP.ToString("F2").PadLeft(7), (RV * scenario.RainfallConversionFactor).ToString("F2").PadLeft(7));
        }

    }
}

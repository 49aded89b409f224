/*
 * Stores one pollutant's washoff parameters for a land use as plain serializable fields keyed by
 * PollutantId, used and pruned by LandUse.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM.Quality
{
    /// <summary>
    /// Land Use Washoff
    /// </summary>
    [DataContract]
    public class LandUseWashoff
    {
        public LandUseWashoff()
        {
        }

        [DataMember]
        public Guid PollutantId;

        /// <summary>
        /// New entries start as EMC.
        /// </summary>
        [DataMember]
        public WashoffFunction WashoffFunction = WashoffFunction.EMC;

        [DataMember]
        public double Coefficient;

        [DataMember]
        public double Exponent;

        [DataMember]
        public double CleaningEfficiency;

        [DataMember]
        public double BMPEfficiency;

        /// <summary>
        /// True when the scenario lists no pollutant with this PollutantId.
        /// </summary>
        public bool IsEmpty(ScenarioSWMM scenario)
        {
            return scenario.Pollutants.Where(item => item.Id == PollutantId).FirstOrDefault() == null;
        }
    }
}

/*
 * Stores one pollutant's buildup parameters for a land use as plain serializable fields keyed by
 * PollutantId. LandUse reads and writes them, and drops an entry once IsEmpty reports that its
 * pollutant is gone.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM.Quality
{
    /// <summary>
    /// Land Use Buildup
    /// </summary>
    [DataContract]
    public class LandUseBuildUp
    {
        public LandUseBuildUp()
        {
        }

        [DataMember]
        public Guid PollutantId;

        [DataMember]
        public BuildupFunction BuildupFunction;

        [DataMember]
        public double MaxBuildup;

        [DataMember]
        public double RateConstant;

        [DataMember]
        public double PowerSatConstant;

        [DataMember]
        public double ScalingFactor;

        [DataMember]
        public Guid TimeSeriesId;

        [DataMember]
        public BuildupNormalizer Normalizer;

        /// <summary>
        /// True when no pollutant in the scenario has this entry's PollutantId. A null scenario
        /// throws.
        /// </summary>
        public bool IsEmpty(ScenarioSWMM scenario)
        {
            return scenario.Pollutants.Where(item => item.Id == PollutantId).FirstOrDefault() == null;
        }
    }
}

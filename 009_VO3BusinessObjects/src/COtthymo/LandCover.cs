/*
 * Holds a fixed table that gives each land cover type a growth index to pan evaporation ratio and
 * an ET opportunity coefficient. The table is built on first use and read through two static
 * getters keyed by LandCoverType. Instances exist only as rows of that table, and the getters read
 * only those rows, never an instance a caller creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VO3.BusinessObjects.COtthymo
{
    /// <summary>
    /// When sequentially, the watershed module will provide us with ETOpportunity using Harmon (before returning to this module).
    /// </summary>
    public class LandCover : ILandCover
    {

        public LandCoverType LandCoverType { get; set; }

       /// <summary>
        /// Growth Index/Pan Evaporation could be found from Table.
        /// </summary>
        public decimal GrowthIndexPanEvaporationRatio { get; set; }

       /// <summary>
        /// ET Opportunity Coefficient could be found from Table.
        /// </summary>
        public decimal ETOpportunityCoefficient { get; set; }
        /// <summary>
        /// Shared cache of the five table rows. It stays null until LandCoverLookupTable is first
        /// read, and every later lookup reuses it.
        /// </summary>
        private static Dictionary<LandCoverType, LandCover> _landCoverLookupTable;

        private static Dictionary<LandCoverType, LandCover> LandCoverLookupTable
        {
            get
            {
                // Fills the table only on first access, so every later call returns the same
                // dictionary and row objects. Both values rise with cover density, from OpenLand
                // (1.0, 5.08) to HeavyForest (2.0, 7.62).
                if (_landCoverLookupTable == null)
                {
                    _landCoverLookupTable = new Dictionary<LandCoverType, LandCover>();
                    _landCoverLookupTable.Add(LandCoverType.OpenLand, new LandCover()
                    {
                        LandCoverType = LandCoverType.OpenLand,
                        GrowthIndexPanEvaporationRatio = 1.0M,
                        ETOpportunityCoefficient = 5.08M
                    });
                    _landCoverLookupTable.Add(LandCoverType.GrassLand, new LandCover()
                    {
                        LandCoverType = LandCoverType.GrassLand,
                        GrowthIndexPanEvaporationRatio = 1.2M,
                        ETOpportunityCoefficient = 5.84M
                    });
                    _landCoverLookupTable.Add(LandCoverType.Crops, new LandCover()
                    {
                        LandCoverType = LandCoverType.Crops,
                        GrowthIndexPanEvaporationRatio = 1.4M,
                        ETOpportunityCoefficient = 6.0M
                    });
                    _landCoverLookupTable.Add(LandCoverType.LightForest, new LandCover()
                    {
                        LandCoverType = LandCoverType.LightForest,
                        GrowthIndexPanEvaporationRatio = 1.6M,
                        ETOpportunityCoefficient = 7.11M
                    });
                    _landCoverLookupTable.Add(LandCoverType.HeavyForest, new LandCover()
                    {
                        LandCoverType = LandCoverType.HeavyForest,
                        GrowthIndexPanEvaporationRatio = 2.0M,
                        ETOpportunityCoefficient = 7.62M
                    });
                }
                return _landCoverLookupTable;
            }
        }

        /// <summary>
        /// Looks up the row for the given cover and returns its ratio; for example, LightForest
        /// gives 1.6. A LandCoverType value that is not among the five rows added above makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static decimal getGrowthIndexPanEvaporationRatio(LandCoverType landCoverType)
        {
            return LandCover.LandCoverLookupTable[landCoverType].GrowthIndexPanEvaporationRatio;
        }


        /// <summary>
        /// Does the same lookup as the ratio getter but returns the coefficient; for example, Crops
        /// gives 6.0.
        /// </summary>
        public static decimal getETOpportunityCoefficient(LandCoverType landCoverType)
        {
            return LandCover.LandCoverLookupTable[landCoverType].ETOpportunityCoefficient;
        }
    }
}

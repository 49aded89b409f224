/*
 * One land use of a water quality item, with Name, TSS and TP values that raise change
 * notification on every set, plus its own Id and the owning item's Id and reference.
 * WaterQualityId is the column that WaterQuality.GetLandUse filters on when it reads land uses
 * back. SaveLandUse forwards to LandUse2DB with the shared DB context.
 */
using System;
using System.Collections.Generic;
using VO3.BusinessObjects;
using System.Data.SQLite;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using StormLibrary.BusinessObjects;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class WaterQualityLandUse : StormLibraryBase
    {
        public WaterQualityLandUse()
        {

        }

        private string _name;
        private double _tss;
        private double _tp;

        public long Id { get; set; }    
        /// <summary>
        /// Holds the owning WaterQuality's Id; the WaterQuality constructor and
        /// toWaterQualityLandUse set it together with the navigation reference.
        /// </summary>
        public long WaterQualityId { get; set; }
        public virtual WaterQuality WaterQuality { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // No equality check, so assigning the same name still raises "Name".
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public double TSS
        {
            get
            {
                return _tss;
            }
            set
            {
                _tss = value;
                OnPropertyChanged("TSS");
            }
        }

        public double TP
        {
            get
            {
                return _tp;
            }
            set
            {
                _tp = value;
                OnPropertyChanged("TP");
            }
        }

        /// <summary>
        /// Uses the DB context from StormLibrary.Singleton and returns LandUse2DB's result
        /// unchanged.
        /// </summary>
        public bool SaveLandUse(IEnumerable<WaterQualityLandUse> waterqualityLandUse)
        {
            return LandUse2DB(waterqualityLandUse, StormLibrary.Singleton.DBContext);
        }

        public bool LandUse2DB(IEnumerable<WaterQualityLandUse> waterqualityLandUse, StormLibraryContext context)
        {
            return false;
        }

    }

  
}

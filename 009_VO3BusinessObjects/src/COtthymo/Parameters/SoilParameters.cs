/*
 * Holds the evaporation and soil settings of a continuous run, including monthly tables of
 * evaporation and growth index, and flattens them into a float array. Scalar properties report
 * changes through SetModified and a change notification. The two tables are seeded with
 * January-to-December defaults when first read. GenerateParameters resets the inherited Parameters
 * and Builder. It then passes each table entry under a tag numbered by its position, followed by
 * three scalar ratios.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Schema;
using Microsoft.Win32;
using System.IO;
using Path = Pri.LongPath.Path;
using File = Pri.LongPath.File;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
    [DataContract]
    public class SoilParameters : EngineParameters
    {
        [DataMember]
        private decimal _lakeToPanEvaporationRatio = 0.8M;

        [DataMember]
        private decimal _PETReductionRatioForRain = 0.1M;
        [DataMember]
        private bool _simulateEvaporation = true;
        [DataMember]
        private decimal _soilStorageCapacityDeductionRatioForFrozenSoil = 0.12M;

        /// <summary>
        /// There is no initializer; the MonthlyEvaporation getter supplies the default table
        /// whenever this field is null.
        /// </summary>
        [DataMember]
        private ObservableCollection<Evaporation> _monthlyEvaporation;

        [Category("Evaporation")]
        [DisplayName("Simulate Evaporation ?")]
        [Description("The evaporation simulation could be turned off.")]
        [PropertyOrder(1)]
        public bool SimulateEvaporation
        {
            get
            {
                return _simulateEvaporation;
            }
            set
            {
                // SetModified is given the old value, so it must run before the field is
                // overwritten.
                SetModified(this, "SimulateEvaporation", _simulateEvaporation, value);
                _simulateEvaporation = value;
                OnPropertyChanged("SimulateEvaporation");
            }
        }

        [Category("Evaporation")]
        [DisplayName("Lake to Pan Evaporation Ratio")]
        [Description("The ratio of lake evaporation to pan evaporation. Used to convert the lake evaporation to pan evaporation.")]
        [PropertyOrder(2)]
        [NumberRange(0, 1,0)]
        public decimal LakeToPanEvaporationRatio
        {
            get { return _lakeToPanEvaporationRatio; }
            set
            {
                SetModified(this, "LakeToPanEvaporationRatio", _lakeToPanEvaporationRatio, value);
                _lakeToPanEvaporationRatio = value; OnPropertyChanged("LakeToPanEvaporationRatio");
            }
        }

        [Category("Evaporation")]
        [DisplayName("PET Reduction Ratio due to Rain")]
        [Description("The PET is reduced when rain happens. The caluclated PET will be adjusted using the given ratio.")]
        [PropertyOrder(3)]
        [NumberRange(0, 1, 0)]
        public decimal PETReductionRatioForRain
        {
            get { return _PETReductionRatioForRain; }
            set
            {
                SetModified(this, "PETReductionRatioForRain", _PETReductionRatioForRain, value);
                _PETReductionRatioForRain = value; OnPropertyChanged("PETReductionRatioForRain");
            }
        }

        [Category("Evaporation")]
        [DisplayName("Monthly Evaporation (mm)")]
        [PropertyOrder(4)]
        public ObservableCollection<Evaporation> MonthlyEvaporation
        {
            get
            {
                // The table is seeded only when null, which includes data deserialized without it.
                // Entries stay in calendar order because GenerateParameters numbers them by
                // position, not by month name.
                if (_monthlyEvaporation == null)
                {
                    _monthlyEvaporation = new ObservableCollection<Evaporation>();
                    _monthlyEvaporation.Add(new Evaporation("JAN",0 ));
                    _monthlyEvaporation.Add(new Evaporation("FEB", 1.1M));
                    _monthlyEvaporation.Add(new Evaporation("MAR", 2.5M));
                    _monthlyEvaporation.Add(new Evaporation("APR", 19.1M));
                    _monthlyEvaporation.Add(new Evaporation("MAY", 66.2M));
                    _monthlyEvaporation.Add(new Evaporation("JUN", 106.9M));
                    _monthlyEvaporation.Add(new Evaporation("JUL", 150.0M));
                    _monthlyEvaporation.Add(new Evaporation("AUG", 99.6M));
                    _monthlyEvaporation.Add(new Evaporation("SEP", 77.2M));
                    _monthlyEvaporation.Add(new Evaporation( "OCT",55.4M ));
                    _monthlyEvaporation.Add(new Evaporation( "NOV",22.7M ));
                    _monthlyEvaporation.Add(new Evaporation( "DEC",4.3M ));
                }
                return _monthlyEvaporation;
            }
            // The setter replaces the table as given, without SetModified or a change
            // notification. A null assigned here is reseeded with defaults on the next read.
            set { _monthlyEvaporation = value; }
        }

        [DataMember]
        private ObservableCollection<GrowthIndex> _monthlyGrowthIndex;
 
        [Category("Evaporation")]
        [DisplayName("Monthly Growth Index")]
        [Description("Represent the maturity of the plants. Used to calculate the PET based on the pan evaporation.")]
        [PropertyOrder(5)]
        public ObservableCollection<GrowthIndex> MonthlyGrowthIndex
        {
            get
            {
                // This uses the same on-demand seeding as MonthlyEvaporation. The default curve is
                // symmetric, rising from 0 in January to 0.98 in June and July and falling back to
                // 0 in December.
                if (_monthlyGrowthIndex == null)
                {
                    _monthlyGrowthIndex = new ObservableCollection<GrowthIndex>();
                    _monthlyGrowthIndex.Add(new GrowthIndex("JAN", 0));
                    _monthlyGrowthIndex.Add(new GrowthIndex("FEB", 0.08M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("MAR", 0.29M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("APR", 0.57M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("MAY", 0.83M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("JUN", 0.98M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("JUL", 0.98M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("AUG", 0.83M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("SEP", 0.57M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("OCT", 0.29M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("NOV", 0.08M));
                    _monthlyGrowthIndex.Add(new GrowthIndex("DEC", 0));
                }
                return _monthlyGrowthIndex;
            }
            set { _monthlyGrowthIndex = value; }
        }

        [Category("Soil")]
        [DisplayName("Soil Storage Capacity Reduction Ratio due to frozen soil")]
        [Description("The soil storage capacity is significantly reduced when the soil is frozen. The reduction is considered by applying a reduction ratio. It's assumed that the soil is frozen when snow presents on the ground, i.e. snow water content > 0.")]
        [NumberRange(0, 1, 0)]
        public decimal SoilStorageCapacityDeductionRatioForFrozenSoil
        {
            get {
            return _soilStorageCapacityDeductionRatioForFrozenSoil;
        }
            set
            {
                SetModified(this, "SoilStorageCapacityDeductionRatioForFrozenSoil", _soilStorageCapacityDeductionRatioForFrozenSoil, value);
                _soilStorageCapacityDeductionRatioForFrozenSoil = value; OnPropertyChanged("SoilStorageCapacityDeductionRatioForFrozenSoil");
            }
        }

        public override float[] GenerateParameters()
        {
            Parameters.Clear();
            Builder.Clear();
            // Tags come from position through post-increment: JAN becomes EVPLK0, and JUL, the
            // seventh entry, becomes EVPLK6 with 150.0. A table with other than twelve entries
            // yields as many tags as it has entries.
            int i = 0;
            foreach (var evap in MonthlyEvaporation)
                ProcessProperty("EVPLK" + (i++).ToString(), evap.EVAP);
            // The counter is reset so the growth index tags also start at GI0.
            i = 0;
            foreach (var gi in MonthlyGrowthIndex)
                ProcessProperty("GI" + (i++).ToString(), gi.GI);
            // The three scalar ratios follow all the monthly values.
            ProcessProperty("ELKPAN", LakeToPanEvaporationRatio);
            ProcessProperty("PETFAC", PETReductionRatioForRain);
            ProcessProperty("SREDUCT", SoilStorageCapacityDeductionRatioForFrozenSoil);
            return Parameters.ToArray();
        }
    }
}

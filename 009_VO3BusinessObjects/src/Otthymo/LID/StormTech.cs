/*
 * Builds the height-versus-storage curve for a StormTech chamber system. UpdateCurve drives the
 * sequence. STChamberHeight fills MetricHeight with descending whole-number levels and Heightin
 * with the same levels scaled by MMIConversion in ascending order. CalculateSTSingleChamber then
 * calls MetricDetail to build the firstInc and secondInc tables, looks up per-level chamber and
 * end-cap values from the unit class for the selected StormTechUnit, and passes them to
 * CalculateCumulativeChamber, which adds each level's chamber, end-cap and porous stone volume
 * onto a running total. The lists are fields reused across calls, so this order matters:
 * CalculateCumulativeChamber reads MetricHeight, and CalculateSTSingleChamber reads secondInc by
 * the same index as the heights.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Schema;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Otthymo.LID.Unit;
using VO3;
using VO3.BusinessObjects.Otthymo.LID.Unit.StormTech;
using System.Windows;
using System.Linq;

namespace VO3.BusinessObjects.Otthymo.LID
{
    /// <summary>
    /// Chamber variant whose curve comes from per-unit lookup tables keyed by each level's position
    /// in the unit; for MC3500 and MC4500, end caps are looked up and counted separately from
    /// chambers.
    /// </summary>
    public class StormTech : Chamber.Chamber
    {
        [DataMember]
        private  List<int > depthList = new List<int>();
        [DataMember]
        private List<double> EndCapVol = new List<double>();
        [DataMember]
        private List<double> stoneVol = new List<double>();
        [DataMember]
        private List<double> sysVolume = new List<double>();
        [DataMember]
        private List<int> Heightin = new List<int>();
        /// <summary>
        /// Per-level chamber value divided by VolumeConversion (also times TotalUnits for non-MC
        /// units); CalculateSTSingleChamber only checks that it is non-empty before accumulating.
        /// </summary>
        private List<decimal > stTotalChamber = new List<decimal >();
        /// <summary>
        /// End-cap value per level, filled only for MC3500 and MC4500; CalculateCumulativeChamber
        /// reads it with the same index as singleChamber.
        /// </summary>
        private List<decimal> stEndCap = new List<decimal>();
        /// <summary>
        /// Elevation steps built by MetricDetail, counting down by one from the above depth.
        /// </summary>
        private List<int> firstInc = new List<int>();
        /// <summary>
        /// Position inside the unit for each firstInc step: 1 up to the unit height starting where
        /// firstInc is 0, and -1 elsewhere.
        /// </summary>
        private List<int> secondInc = new List<int>();

        /// <summary>
        /// Overwritten by STChamberHeight and by every read of MAXHeight, so the initial 30 holds
        /// only until one of those runs.
        /// </summary>
        public int _maxHeight = 30;
        /// <summary>
        /// Whole-number levels from _maxHeight down to 1; CalculateCumulativeChamber uses these
        /// values to tell the first level from later ones.
        /// </summary>
        private List<int> MetricHeight = new List<int>();

        /// <summary>
        /// Returns the List of chamber heights  which get generated as per the StormTech unit height and  Above and Below depth
        /// </summary>
        public List<int> STChamberHeight()
        {
            if (MetricHeight==null)
            {
                MetricHeight  = new List<int> ();
            }

            if (MetricHeight .Count >0)
            {
                MetricHeight .Clear();
            }
            decimal UnitHgt = new StormTechUnit().getUnitHeight(this.StormTechUnit);
             // Unit height plus above and below depth, each depth divided by MMIConversion,
             // converted to int with rounding; for example, a unit height of 30 and depths that
             // divide to 6 and 4 give 40.
             _maxHeight = Convert.ToInt32((double)UnitHgt + (double)AboveDepth / Settings.Singleton.MMIConversion + (double)BelowDepth / Settings.Singleton .MMIConversion );

            if (Heightin==null)
            {
                Heightin = new List<int>();
            }

                if(Heightin.Count>0)
                {
                    Heightin.Clear ();
                }

            if (MetricHeight.Count >0)
            {
                    MetricHeight.Clear();
            }

            // Fills the levels in descending order, so a _maxHeight of 3 gives [3, 2, 1]; nothing
            // is added when _maxHeight is zero or negative.
            for (int i = _maxHeight; i > 0; i--)
            {
                        MetricHeight.Add(i);
            }

            for (int j = 0; j < MetricHeight.Count; j++)
            {
                // MetricHeight holds only values of 1 or more here, so every level passes and is
                // scaled by MMIConversion and rounded to an int.
                if (MetricHeight[j] > 30 || MetricHeight[j] != 0)
                {
                    Heightin.Add(Convert.ToInt32(MetricHeight[j] * Settings.Singleton.MMIConversion));
                }
            }

            if (Heightin.Count() > 0)
            {
                // Reversal gives ascending heights, so Heightin[k] pairs with
                // MetricHeight[Count-1-k]; with conversion c, [3, 2, 1] becomes [1c, 2c, 3c].
                Heightin.Reverse();
            }

                   // Returns the Heightin field itself, so a later call clears and refills the
                   // same list that callers already hold.
                   return Heightin;
        }


        /// <summary>
        /// Getting the maximum chamber height inches -metric
        /// </summary>
        [Browsable(false)]
        public int MAXHeight
        {
            get
            {
               
                var stUnits = new StormTechUnit();
                decimal  UnitHgt = stUnits.getUnitHeight(this.StormTechUnit);
                // Recomputes the same total as STChamberHeight on each read and stores it in
                // _maxHeight as a side effect.
                _maxHeight = Convert.ToInt32((double)UnitHgt + (double)AboveDepth / Settings.Singleton.MMIConversion + (double)BelowDepth / Settings.Singleton.MMIConversion);
                return _maxHeight;
            }
        }
        /// <summary>
        ///  See chamber estimator code BioRetentionSmartWizardViewModel.cs -> public void CalculateStData()
        /// </summary>
        public List<double> CalculateSTSingleChamber(List<int > heightValues, StormTech stobj)
        {
                List<double> _stTotalChamber = new List<double>();
                Dictionary<int, double> _myDetailEnd = new Dictionary<int, double>();
                Dictionary<int, double> _myDetail = new Dictionary<int, double>();

                // Both field lists are emptied so values from an earlier curve are not mixed into
                // this one.
                if (stTotalChamber == null )
                {
                    stTotalChamber  = new List<decimal >();
                }
                if (stTotalChamber.Count  > 0)
                {
                    stTotalChamber.Clear();
                }

                if (stEndCap==null )
                {
                    stEndCap  = new List<decimal >();
                }
                if (stEndCap .Count  > 0)
                {
                    stEndCap.Clear();
                }


                // secondInc must be rebuilt before the loop, which indexes it with the same i as
                // heightValues.
                MetricDetail();

                // Holds unscaled per-unit values, normally one per level, and is what
                // CalculateCumulativeChamber accumulates.
                List<decimal> singleChamber = new List<decimal>();
                for (int i = 0; i < heightValues.Count; i++)
                {
                    // A zero height adds an entry only to stTotalChamber, not to singleChamber.
                    if (heightValues[i] == 0)
                    {
                        stTotalChamber.Add(0);
                    }
                    else if (StormTechUnit == StormTechUnitType.MC3500 || StormTechUnit == StormTechUnitType.MC4500)
                    {
                        // Levels outside the unit, where secondInc is -1, contribute zero.
                        if (secondInc[i] >= 1)
                        {
                            IEnumerable<KeyValuePair<int, double>> chamberDetail;
                            if (StormTechUnit == StormTechUnitType.MC3500)
                            {
                                chamberDetail = new MC3500Unit().MetricDetails;
                                _myDetail = new MC3500Unit().MetricEndCapDetails;
                            }
                            else
                            {
                                chamberDetail = new MC4500Unit().MetricDetails;
                                _myDetail = new MC4500Unit().MetricEndCapDetails;
                            }

                            // Selects table entries whose key equals this level's position in the
                            // unit; a key with no entry adds nothing.
                            foreach (KeyValuePair<int, double> detail in chamberDetail.Where(x => x.Key == secondInc[i]))
                            {
                                singleChamber.Add(Convert.ToDecimal(detail.Value));
                                // MC values are divided by VolumeConversion without TotalUnits,
                                // whereas the non-MC branch below also multiplies by TotalUnits.
                                stTotalChamber.Add(Convert.ToDecimal(detail.Value / Settings.Singleton.VolumeConversion));
                            }

                            foreach (KeyValuePair<int, double> endCap in _myDetail.Where(x => x.Key == secondInc[i]))
                            {
                                stEndCap.Add(Convert.ToDecimal(endCap.Value));
                            }
                        }
                        else
                        {
                            singleChamber.Add(0);
                            stTotalChamber.Add(0);
                            stEndCap.Add(0);
                        }
                    }
                    else
                    {
                        if (secondInc[i] >= 1)
                        {
                            IEnumerable<KeyValuePair<int, double>> chamberDetail;
                            if (StormTechUnit == StormTechUnitType.SC310)
                            {
                                chamberDetail = new SC310Unit().MetricDetails;
                            }
                            else if (StormTechUnit == StormTechUnitType.SC740)
                            {
                                chamberDetail = new SC740Unit().MetricDetails;
                            }
                            else if (StormTechUnit == StormTechUnitType.DC780)
                            {
                                chamberDetail = new DC780Unit().MetricDetails;
                            }
                            else
                            {
                                // Any unit type not matched above, SC160 included, uses the SC160
                                // table.
                                chamberDetail = new SC160Unit().MetricDetails;
                            }

                            foreach (KeyValuePair<int, double> detail in chamberDetail.Where(x => x.Key == secondInc[i]))
                            {
                                singleChamber.Add(Convert.ToDecimal(detail.Value));
                                stTotalChamber.Add(Convert.ToDecimal(detail.Value / Settings.Singleton.VolumeConversion * TotalUnits));
                            }
                        }
                        else
                        {
                            singleChamber.Add(0);
                            stTotalChamber.Add(0);
                        }
                    }
                }

                // If no level produced a value, the method returns an empty list.
                if (stTotalChamber.Count > 0 && singleChamber.Count > 0)
                {
                    _stTotalChamber = CalculateCumulativeChamber(singleChamber, heightValues, stobj);
                }

                return _stTotalChamber;
        }

        /// <summary>
        /// Accumulates the chamber, end cap and stone storage for each chamber height.
        /// </summary>
        public List<double> CalculateCumulativeChamber(List<decimal> singleChamber, List<int> stIncStone, StormTech stobj)
        {
            // _stChamber keeps running totals before conversion; _stValue keeps each total divided
            // by VolumeConversion and is the result.
            List<decimal> _stChamber = new List<decimal>();
            List<decimal> _stValue = new List<decimal>();
            // Index of the previous running total in _stChamber.
            int _count = 0;
 
            // Walks the indexes from last to first; because MetricHeight descends, level 1 is
            // visited first and then each higher level, so the output is in ascending height
            // order, matching Heightin.
            for (int i = stIncStone.Count - 1; i >= 0; i--)
            {
                if (MetricHeight[i] == 0)
                {
                _stValue.Add(0);
                
                }
                // For first loop 
                else if (MetricHeight[i] == 1)
                {

                    if (StormTechUnit == StormTechUnitType.SC740 || StormTechUnit == StormTechUnitType.DC780)
                    {
                        decimal UnitChamber = singleChamber[i] * TotalUnits;
                        // Level volume is chambers plus porosity times the stone space, where the
                        // stone space is BottomArea times AreaConversion, rounded to a whole
                        // number, divided by 12, minus the chambers. Example: TotalUnits 2,
                        // singleChamber 3, area term 120 / 12 = 10 and Porosity 0.4 give 6 + 0.4 ×
                        // 4 = 7.6.
                        decimal stone = ((Convert.ToDecimal(Math.Round((double)( stobj.BottomArea) * Settings.Singleton.AreaConversion, 0)) / 12) - UnitChamber) * Porosity;
                        _stChamber.Add(UnitChamber + stone);
                        _stValue.Add((UnitChamber + stone) * Convert.ToDecimal(1.0 / Settings.Singleton.VolumeConversion));
                    }
                    if (StormTechUnit == StormTechUnitType.SC310 || StormTechUnit == StormTechUnitType.SC160)
                    {
                        decimal UnitChamber = singleChamber[i] * TotalUnits;
                        // Same as the SC740 and DC780 case, but the area is not rounded before
                        // dividing by 12.
                        decimal stone = ((Convert.ToDecimal(stobj.BottomArea * Settings.Singleton.AreaConversion) / 12) - UnitChamber) * Porosity;
                        _stChamber.Add(UnitChamber + stone);
                        _stValue.Add((UnitChamber + stone) / Convert.ToDecimal(Settings.Singleton.VolumeConversion));
                    }

                    if (StormTechUnit == StormTechUnitType.MC3500)
                    {
                        // When the total height is above 989, the first MC level is recorded as
                        // zero and _stChamber is seeded with zero for the later levels.
                        if (MAXHeight >989)
                        {
                            _stValue.Add(0);
                            _stChamber.Add(0);
                          
                        }
                        else
                        {
                                if (stEndCap.Count > 0)
                                {
                                    decimal UnitChamber = singleChamber[i] * TotalUnits;
                                    decimal ChamberEndCap = stobj.TotalEndCaps * stEndCap[i];
                                    // End caps count as solid volume alongside chambers, so only
                                    // the remaining area term is multiplied by Porosity.
                                    decimal stone = Porosity * ((Convert.ToDecimal(stobj.BottomArea * Settings.Singleton.AreaConversion) / 12) - (UnitChamber + ChamberEndCap));
                                    decimal _storageChamber = UnitChamber + ChamberEndCap + stone;
                                    _stChamber.Add(_storageChamber);
                                    _stValue.Add((stone + ChamberEndCap + UnitChamber) / Convert.ToDecimal(Settings.Singleton.VolumeConversion));
                                }
                      }
                    }
                    if (StormTechUnit == StormTechUnitType.MC4500)
                    {
                        if (MAXHeight > 989)
                        {
                            _stValue.Add(0);
                            _stChamber.Add(0);
                         
                        }
                        else
                        {
                            if (stEndCap.Count > 0)
                            {
                                decimal UnitChamber = singleChamber[i] * TotalUnits;
                                decimal ChamberEndCap = stobj.TotalEndCaps * stEndCap[i];
                                decimal stone = Porosity * ((Convert.ToDecimal(stobj.BottomArea * Settings.Singleton.AreaConversion) / 12) - (UnitChamber + ChamberEndCap));
                                decimal _storageChamber = UnitChamber + ChamberEndCap + stone;
                                _stChamber.Add(_storageChamber);
                                _stValue.Add((stone + ChamberEndCap + UnitChamber) / Convert.ToDecimal(Settings.Singleton.VolumeConversion));
                            }
                        }
                    }

                }
                // For second loop onwards
                else
                {
                    if (StormTechUnit == StormTechUnitType.SC740 || StormTechUnit == StormTechUnitType.DC780)
                    {
                        decimal UnitChamber = singleChamber[i] * TotalUnits;
                        decimal stone = ((Convert.ToDecimal(Math.Round((double)(stobj.BottomArea * Settings.Singleton.AreaConversion), 0)) / 12) - UnitChamber) * Porosity;
                        // Adds this level to the previous total, which relies on the first level
                        // having seeded _stChamber[0]; with the example above, a second identical
                        // level gives 7.6 + 7.6 = 15.2, and _stValue takes that new entry at
                        // _count + 1.
                        _stChamber.Add(UnitChamber + stone + _stChamber[_count]);
                        _stValue.Add((_stChamber[_count+1]) * Convert.ToDecimal(1.0 / Settings.Singleton.VolumeConversion));
                        _count++;
                    }
                    if (StormTechUnit == StormTechUnitType.SC310 || StormTechUnit == StormTechUnitType.SC160)
                    {
                        decimal UnitChamber = singleChamber[i] * TotalUnits;
                        decimal stone = ((Convert.ToDecimal(stobj.BottomArea * Settings.Singleton.AreaConversion) / 12) - UnitChamber) * Porosity;
                        _stChamber.Add(UnitChamber + stone + _stChamber[_count]);
                        _stValue.Add((_stChamber[_count+1]) / Convert.ToDecimal(Settings.Singleton.VolumeConversion));
                        _count++;
                    }

                    if (StormTechUnit == StormTechUnitType.MC3500)
                    {
                        decimal UnitChamber = singleChamber[i] * TotalUnits;
                        decimal ChamberEndCap = (stobj.TotalEndCaps * stEndCap[i]);
                        decimal stone = Porosity * ((Convert.ToDecimal(stobj.BottomArea * Settings.Singleton.AreaConversion) / 12) - (UnitChamber + ChamberEndCap));
                        decimal _storageChamber = UnitChamber + ChamberEndCap + stone;
                        _stChamber.Add(_storageChamber + _stChamber[_count]);
                        // _stChamber[_count] plus this level's parts equals the total just
                        // appended, so _stValue again receives the new running total divided by
                        // VolumeConversion.
                        _stValue.Add((_stChamber[_count] + stone + ChamberEndCap + UnitChamber) / Convert.ToDecimal(Settings.Singleton.VolumeConversion));
                        _count++;
                    }

                    if (StormTechUnit == StormTechUnitType.MC4500)
                    {
                        decimal UnitChamber = singleChamber[i] * TotalUnits;
                        decimal ChamberEndCap = (stobj.TotalEndCaps * stEndCap[i]);
                        decimal stone = Porosity * ((Convert.ToDecimal(stobj.BottomArea * Settings.Singleton.AreaConversion) / 12) - (UnitChamber + ChamberEndCap));
                        decimal _storageChamber = UnitChamber + ChamberEndCap + stone;
                        _stChamber.Add(_storageChamber + _stChamber[_count]);
                        _stValue.Add((_stChamber[_count] + stone + ChamberEndCap + UnitChamber) / Convert.ToDecimal(Settings.Singleton.VolumeConversion));
                        _count++;
                    }

                }
             }

            // Totals are rounded to two decimals and returned as doubles.
            return _stValue.ConvertAll<double>(x => (double)Math.Round(x, 2));
        }

        /// <summary>
        /// Three tables covered to generate single chamber value. 
        /// FirstIncr shows the elevation Points 
        /// Second incremental shows the chamber details.
        /// Algorithm for getting the status details is secondIncr.Where(a=>a.key == firstIncr).selectMany(a=>a.value);
        /// </summary>
        public void MetricDetail()
        {
            if (firstInc == null)
            {
                firstInc = new List<int>();
            }

            if (secondInc == null)
            {
                secondInc = new List<int>();
            }

                if (firstInc.Count() > 0)
            {
                firstInc.Clear();
            }
            if (secondInc.Count() > 0)
            {
                secondInc.Clear();
            }

            var St = new StormTechUnit();
            int UnitHd =0;
            // Unit height as an int; it caps how far the in-unit count in secondInc runs.
            UnitHd = System.Convert.ToInt32(St.getUnitHeight(this.StormTechUnit));

            // Seed value so that secondInc[i] inside the loop always reads the previous step's
            // result; it is removed at the end so secondInc lines up with firstInc.
            secondInc.Add(-1);

            // Counts down by one from the above depth divided by MMIConversion to -max(900,
            // MAXHeight) + 1, giving enough steps to cover every height level.
            for (int i = Convert.ToInt32((double)AboveDepth / Settings.Singleton.MMIConversion) ; i > -Math.Max(900, MAXHeight); i--)
            {
                firstInc.Add(i);
            }

            for (int i = 0; i < firstInc.Count; i++)
            {
                // Example with firstInc [2, 1, 0, -1, -2, -3] and UnitHd 3: once the seed is
                // dropped, secondInc is [-1, -1, 1, 2, 3, -1], since counting starts at the step
                // where firstInc is 0 and stops after reaching UnitHd.
                if (secondInc[i] >= 1 && secondInc[i] < UnitHd)
                {
                    secondInc.Add(secondInc[i] + 1);
                }
                else if (firstInc[i] == 0)
                {
                    secondInc.Add(1);
                }
                else
                {
                    secondInc.Add(-1);
                }
            }


            if (secondInc.Count > 0)
            {
                secondInc.RemoveAt(0);
            }
        }

        /// <summary>
        /// New stobject will be created and returned.
        /// This function basically modifies the output table
        /// Hence the stobject will aid in refreshing the output graph with fresh values
        /// Warning :This function is being called from the Dialog in different page. 
        ///           Changing the function will result in affecting the result table.
        /// </summary>
        public StormTech UpdateCurve(StormTech stobj)
        {
            if (stobj.depthList.Count > 0)
            {
                stobj.depthList.Clear();
            }

            if (stobj.sysVolume.Count > 0)
            {
                stobj.sysVolume.Clear();
            }
            // depthList, stobj.HeightList and Heightin all become the same list instance.
            stobj.HeightList = depthList= STChamberHeight();
            // If no heights result, stobj keeps its earlier VolumeList and MaxStorage.
            if (depthList.Count > 0)
            {
                stobj.VolumeList = sysVolume= CalculateSTSingleChamber(depthList, stobj);
                // MaxStorage is the largest running total, and Max needs CalculateSTSingleChamber
                // to have returned at least one value.
                stobj.MaxStorage = sysVolume.Max();
            }

            return stobj;
        }
    }
}

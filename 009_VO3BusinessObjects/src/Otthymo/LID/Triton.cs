/*
 * Builds the depth-versus-storage curve for a Triton chamber system. The unit dimensions, the
 * chamber and end-cap volumes, and the storage lookup are resolved from TritonUnit on each read,
 * and any type other than C10, M6 or S22 is treated as S29. UpdateCurve runs CalculateOutput to
 * fill depthList, then CalculateStorage, which chains into CalculateStoneVol and then
 * CalculateSystemVolume. Each stage writes a field list that the next stage reads by the same
 * index as depthList. Height is multiplied by 1000 wherever it is added to BelowDepth and
 * AboveDepth, and depth steps are multiplied by 0.001 when combined with UnitFootPrint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Otthymo.LID.Unit;
using VO3.BusinessObjects.Otthymo.LID.Unit.Triton;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Otthymo.LID
{
    [DataContract]
    public class Triton : Chamber.Chamber
    {
        [DataMember]
        private List<Int32 > depthList = new List<Int32>();
        [DataMember]
        private List<Double> EndCapVol = new List<Double>();
        [DataMember]
        private List<Double> stoneVol = new List<Double>();
        [DataMember]
        private List<Double> sysVolume = new List<Double>();

        #region Defining Internal Properties

        [Browsable(false)]
        public virtual Decimal ChamberWidth
        {
            get
            {
                // Each read creates the matching unit object and returns its value; the same
                // dispatch is used by Height, ChamberVolume and EndCapVolume.
                if (this.TritonUnit == TritonUnitType.C10)
                    return new C10Unit ().ChamberWidth;
                else if (this.TritonUnit == TritonUnitType.M6)
                    return new M6Unit().ChamberWidth; 
                else if (this.TritonUnit == TritonUnitType.S22)
                    return new S22Unit().ChamberWidth; 
                else
                    return new S29Unit().ChamberWidth; 
            }
            set
            {
            }
        }

        [Browsable(false)]
        public override Decimal Height
        {
            get
            {
                if (this.TritonUnit == TritonUnitType.C10)
                    return new C10Unit ().Height;
                else if (this.TritonUnit == TritonUnitType.M6)
                    return new M6Unit().Height;
                else if (this.TritonUnit == TritonUnitType.S22)
                    return new S22Unit().Height;
                else
                    return new S29Unit().Height;
            }
             set
            {
            }
        }

        [Browsable(false)]
        public virtual Decimal ChamberVolume
        {
            get
            {
                if (this.TritonUnit == TritonUnitType.C10)
                    return new C10Unit().ChamberVolume;
                else if  (this.TritonUnit == TritonUnitType.M6)
                    return new M6Unit ().ChamberVolume;
                else if (this.TritonUnit == TritonUnitType.S22)
                    return new S22Unit ().ChamberVolume;
                else
                    return new S29Unit ().ChamberVolume;
            }
            set
            {
            }
        }


        [Browsable(false)]
        public virtual	Decimal EndCapVolume
        {
            get
            {
                if (this.TritonUnit == TritonUnitType.C10)
                    return new C10Unit().EndCapVolume;
                else if (this.TritonUnit == TritonUnitType.M6)
                    return new M6Unit().EndCapVolume;
                else if (this.TritonUnit == TritonUnitType.S22)
                    return new S22Unit().EndCapVolume;
                else
                    return new S29Unit().EndCapVolume;
            }
            set
            {
            }
        }
        [Browsable (false )]
        private int NCaps 
        {
            get
            {
                // Twice UnitRows, so 3 rows give 6; used as the end-cap multiplier in the volume
                // sums.
                return this.UnitRows * 2;
            }
        }

        [Browsable(false)]
        // Calcualting the depth with all incremental storages and above below depth 
        private decimal SysDepth
        {
            get
            {
                // Example: BelowDepth 150, Height 0.5 and AboveDepth 100 give (150 + 500 + 100) /
                // 1000 = 0.75.
                return (BelowDepth + (Height  * 1000) + AboveDepth ) / 1000;
            }
        }
        [Browsable(false)]
        //  Calcualting the Stone Storages
        private decimal StoneVolume
        {
            get
            {
                // Footprint volume over SysDepth minus all chamber and end-cap volume.
                return ((SysDepth  * (decimal)this.UnitFootPrint )- ((decimal)this.TotalUnits  * this.ChamberVolume) - ((decimal)this.NCaps  * this.EndCapVolume));
            }
        }
        // Calcualting the porosity of the chamber
        [Browsable(false)]
        private decimal StorageVolume
        {
            get
            {
                // Only the stone share is reduced by Porosity; chambers and end caps count in
                // full.
                return (StoneVolume * this.Porosity) + ((decimal)this.TotalUnits * this.ChamberVolume) + ((decimal)this.NCaps * this.EndCapVolume);
            }
        }

        [Browsable(false)]
        private decimal MaxDepth
        {
            get
            {
                // Same total as SysDepth without the division by 1000.
                return AboveDepth + BelowDepth + (Height * 1000);
            }
        }

        #endregion

        
        /// <summary>
        /// Collect Value from the respective EndCap and Chmaber .
        /// Used Table - Triton_table2
        /// </summary>
        public virtual VO3.BusinessObjects.Schema.StorageEndCap getStorageValue(double elevation)
        {
            if (TritonUnit == TritonUnitType.C10)
                return new C10Unit().getC10StorageValue(elevation);
            else if (TritonUnit == TritonUnitType.M6)
                return new M6Unit().getM6StorageValue(elevation);
            else if (TritonUnit == TritonUnitType.S22)
                return new S22Unit().getS22StorageValue(elevation);
            else
                return new S29Unit().getS29StorageValue(elevation);
        }

       /// <summary>
       /// This API used to reset the existing value in toher properties.
       /// </summary>
        public Triton getTriton(Triton _triton)
        {
            _triton.ChamberWidth = this.ChamberWidth;
            _triton.Height=this.Height;
            _triton.ChamberVolume = this.ChamberVolume;
            _triton.EndCapVolume = this.EndCapVolume;
            return _triton;
        }
        /// <summary>
        /// Returns the List of chamber heights  which get generated as per the Triton unit height and  Above and Below depth
        /// </summary>
        public List<Int32> CalculateOutput()
        {

            if (depthList == null)
            {
                depthList = new List<int>();
            }
            if (depthList.Count() > 0)
            {
                depthList.Clear();
            }
            // Total of below, unit and above depth, rounded to an int; the loop stops once depth
            // reaches it.
            int depths = Convert.ToInt32((this.BelowDepth + (this.Height * 1000) + this.AboveDepth));
            int depth = 0;
            // Every curve starts at 0, and the later stages rely on that first entry.
            depthList.Add(0);

            // Steps by 25 within each zone and snaps to the zone's top when the next step would
            // reach or pass it. Example: BelowDepth 60, Height 0.1 and AboveDepth 30 give 0, 25,
            // 50, 60, 85, 110, 135, 160, 185, 190. A zero total leaves only the starting 0,
            // because the body runs once with no branch taken.
            do
            {
                if ((depth + 25) < this.BelowDepth)
                {
                    depthList.Add(depth + 25);
                    depth = depth + 25;
                }
                else if ((depth + 1) <= this.BelowDepth)
                {
                    depthList.Add(Convert.ToInt32(this.BelowDepth));
                    depth = Convert.ToInt32(this.BelowDepth);
                }
                else if ((depth + 25) < (this.BelowDepth + (this.Height * 1000)))
                {
                    depthList.Add(Convert.ToInt32(depth + 25));
                    depth = depth + 25;
                }
                else if ((depth + 1) <= (this.BelowDepth + (this.Height * 1000)))
                {
                    depthList.Add(Convert.ToInt32(this.BelowDepth + (this.Height * 1000)));
                    depth = Convert.ToInt32((this.BelowDepth + (this.Height * 1000)));
                }
                else if ((depth + 25) < (this.BelowDepth + (this.Height * 1000) + this.AboveDepth))
                {
                    depthList.Add(depth + 25);
                    depth = depth + 25;
                }
                else if ((depth + 1) <= (this.BelowDepth + (this.Height * 1000) + this.AboveDepth))
                {
                    depthList.Add(Convert.ToInt32(this.BelowDepth + (this.Height * 1000) + this.AboveDepth));
                    depth = Convert.ToInt32(this.BelowDepth + (this.Height * 1000) + this.AboveDepth);
                }

            } while (depth < depths);
            return depthList;
        }
        /// <summary>
        /// Using the Endcap value and chamber vlaue as per the STORAGE calculation 
        /// </summary>
        private void CalculateStorage(List<Int32> depthValues)
        {
            if (EndCapVol == null)
            {
                EndCapVol = new List<double>();
            }
            if (EndCapVol.Count() > 0)
            {
                EndCapVol.Clear();
            }

            for (int i = 0; i < depthValues.Count; i++)
            {
                if (depthValues[i] == 0)
                {
                    EndCapVol.Add(0);
                }
                else if (depthValues[i] <= BelowDepth)
                {
                    EndCapVol.Add(0);
                }
                else if (depthValues[i] > (BelowDepth + Height * 1000))
                {
                    EndCapVol.Add(0);
                }
                else
                {
                    // Depth into the unit, with 0.4 added before the lookup.
                    Double Dep = Convert.ToDouble(depthValues[i] - BelowDepth) + 0.4;
                    
                    
                    VO3.BusinessObjects.Schema.StorageEndCap send = getStorageValue (Dep);
                    double chamStore = send.Chamber * this.TotalUnits;
                    double endcapStore = send.EndCap  * this.NCaps;
                    // Per-unit chamber and end-cap values multiplied by TotalUnits and NCaps
                    // respectively, then rounded to one decimal.
                    EndCapVol.Add(Math.Round(chamStore + endcapStore ,1));

                }
            }
            if (EndCapVol.Count > 0)
            {
                // Continues the chain, so depthValues must be depthList: the next stages index
                // depthList by the same positions as this list.
                CalculateStoneVol(EndCapVol);
            }
        }
        /// <summary>
        /// Using chamber value and endcap value a new stone variable will be calculated.
        /// </summary>
        private  void CalculateStoneVol(List<Double> stoneValues)
        {
            if (stoneVol == null)
            {
                stoneVol = new List<double>();
            }
            if (stoneVol.Count() > 0)
            {
                stoneVol.Clear();
            }

            for (int i = 0; i < stoneValues.Count; i++)
            {
                // Index 0 gets 0 only when depthList[0] is 0, which CalculateOutput provides;
                // every later step reads stoneVol[i - 1].
                if (i == 0)
                {
                    if (depthList[i] == 0)
                    {
                        stoneVol.Add(0);
                    }
                }
                else if (depthList[i].ToString() != "")
                {
                    Double inc;
                    // inc is the rise in chamber and end-cap storage since the previous depth,
                    // floored at 0, so the space taken by the units is removed from the stone
                    // layer.
                    if ((stoneValues[i] - stoneValues[i - 1]) > 0)
                    {
                        inc = stoneValues[i] - stoneValues[i - 1];
                    }
                    else
                    {
                        inc = 0;
                    }
                    // Adds porosity times (footprint times the depth step scaled by 0.001, minus
                    // inc). Example: UnitFootPrint 20, step 25, inc 0.2 and Porosity 0.4 add 0.4 ×
                    // (0.5 − 0.2) = 0.12 to the previous value.
                    double vol = stoneVol[i - 1] + Convert.ToDouble(this.Porosity) * (this.UnitFootPrint * (((Double)depthList[i] - Convert.ToDouble(depthList[i - 1])) * 0.001) - inc);
                    stoneVol.Add(Math.Round(vol, 1));

                }

            }
            if (stoneVol.Count > 0)
            {
                CalculateSystemVolume(stoneVol);
            }
        }
        /// <summary>
        /// Adding the endcap and junction storage to stone storage
        /// </summary>
        private void CalculateSystemVolume(List<Double> sysVol)
        {
            if (sysVolume == null)
            {
                sysVolume = new List<double>();
            }
            if (sysVolume.Count() > 0)
            {
                sysVolume.Clear();
            } 
            
            // Top of the unit on the depth scale; above it, chamber storage is taken at its
            // largest value.
            double height = Convert.ToDouble(this.BelowDepth + (Height * 1000));
            for (int i = 0; i < sysVol.Count; i++)
            {
                if (i == 0)
                {
                    if (depthList[i] == 0)
                    {
                        sysVolume.Add(0);
                    }
                }
                else
                {
                    if (depthList[i] > height)
                    {
                        if (EndCapVol.Count > 0)
                        {
                            // Above the unit, the full chamber and end-cap storage (the largest
                            // EndCapVol value) is added to the stone volume, and this entry is not
                            // rounded.
                            sysVolume.Add(sysVol[i] + EndCapVol.Max());
                        }
                    }
                    else
                    {
                        // Within the unit, the stone volume and the chamber and end-cap storage at
                        // this depth are summed and rounded to one decimal.
                        sysVolume.Add(Math.Round((EndCapVol[i] + sysVol[i]), 1));
                    }

                }
            }
        }
        /// <summary>
        ///  New stobject will be created and returned.
        ///This function basically modifies the output table
        ///  Hence the stobject will aid in refreshing the output graph with fresh values
        /// Warning :This function is being called from the Dialog in different page. 
        /// Changing the function will result in affecting the result table.
        /// </summary>
        public Triton UpdateCurve(Triton tobj)
        {
            if (tobj.depthList .Count() >0)
            {
                tobj.depthList .Clear();
            }

            if (tobj.sysVolume .Count () >0)
            {
                tobj.sysVolume .Clear();
            }

            // Curve values come from this instance's properties and are written into this
            // instance's lists; tobj only receives references to them.
            CalculateOutput();
            if(depthList.Count() >0)
            {
                CalculateStorage(depthList);
            }
            tobj.HeightList = depthList;
            // HeightList and VolumeList share list instances with this object, so the next
            // UpdateCurve on it clears and refills them.
            tobj.VolumeList = sysVolume;
           
            // sysVolume always holds at least the 0 for depth 0, so Max has a value.
            var maxValue = sysVolume.Max();
            tobj.MaxStorage = maxValue;
                
            return tobj;
        }
    }
}

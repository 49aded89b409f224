/*
 * Describes one fixed chamber model, the tallest of the three, by overriding the base unit's
 * dimensions with constants and supplying an elevation-to-storage table. S22ElevationLookup
 * creates the table on first access and caches it in _s22ElevationData. Every later read,
 * including the two passes in getS22StorageValue, works on that one dictionary. The lookup method
 * maps an elevation to the row at the highest tabulated elevation not above it. The C10, M6 and
 * S29 table members are left as declared in TritonUnit.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.Triton
{
    /// <summary>
    /// Description of S22.
    /// </summary>
    public class S22Unit : TritonUnit
    {
        //Propeties

        #region Privates
        public Dictionary<double, StorageEndCap> _s22ElevationData;
        #endregion

        #region Publics
        /// <summary>
        /// Each override here yields a constant, so the dimensions never vary between instances.
        /// </summary>
        [RecordSave(Hsp2Variable = "CHMWIDTH", Schema = "")]
        public override decimal ChamberWidth
        {
            get { return 1.397M; }
        }


        [RecordSave(Hsp2Variable = "UHEIGHT", Schema = "")]
        public override decimal Height
        {
            get { return 0.889M; }
        }


        [RecordSave(Hsp2Variable = "CHLNGTH", Schema = "")]
        public override decimal ChamberLength
        {
            get { return 0.703M; }
        }


        [RecordSave(Hsp2Variable = "ENDCAPLN", Schema = "")]
        public override decimal EndCapLength
        {
            get { return 0.274M; }
        }


        [RecordSave(Hsp2Variable = "EMBEDA", Schema = "")]
        public override decimal AboveDepth
        {
            get { return 0.003M; }
        }


        [RecordSave(Hsp2Variable = "EMBEDB", Schema = "")]
        public override decimal BelowDepth
        {
            get { return 0.003M; }
        }


        [RecordSave(Hsp2Variable = "ENDSTONE", Schema = "")]
        public override decimal EndStone
        {
            get { return 0.305M; }
        }


        [RecordSave(Hsp2Variable = "SIDESTON", Schema = "")]
        public override decimal SideStone
        {
            get { return 0.305M; }
        }


        [RecordSave(Hsp2Variable = "LEGDISTA", Schema = "")]
        public override decimal LegDistance
        {
            get { return 0.006M; }
        }


        [RecordSave(Hsp2Variable = "UNITVOLU", Schema = "")]
        public override decimal ChamberVolume
        {
            get { return 0.8486M; }
        }


        [RecordSave(Hsp2Variable = "UNITAREA", Schema = "")]
        public override decimal EndCapVolume
        {
            get { return 0.4835M; }
        }

        /// <summary>
        /// Class Data for Elevation Value versus Global Storage
        /// for lookup and interpolation purposes
        /// Data is given in mm and m3
        /// </summary>
        public override Dictionary<double, StorageEndCap> S22ElevationLookup
        {
            get
            {
                // Construction happens only while the public cache field is null. Assigning null
                // to it restores the default rows on the next read, and changes made to the
                // dictionary by other code affect all later lookups.
                if (_s22ElevationData == null)
                {
                    _s22ElevationData = new Dictionary<double, StorageEndCap>();
                    // Keys run in millimetres at 25.4 spacing, with one extra key at 444.5 between
                    // 431.8 and 457.2. Add rejects a duplicate key with an exception, so keys must
                    // remain unique.
                    _s22ElevationData.Add(25.4, new StorageEndCap { Chamber = 0.0224, EndCap = 0.0051 });
                    _s22ElevationData.Add(50.8, new StorageEndCap { Chamber = 0.0447, EndCap = 0.0099 });
                    _s22ElevationData.Add(76.2, new StorageEndCap { Chamber = 0.0668, EndCap = 0.0150 });
                    _s22ElevationData.Add(101.6, new StorageEndCap { Chamber = 0.0889, EndCap = 0.0201 });
                    _s22ElevationData.Add(127, new StorageEndCap { Chamber = 0.1107, EndCap = 0.0252 });
                    _s22ElevationData.Add(152.4, new StorageEndCap { Chamber = 0.1325, EndCap = 0.0300 });
                    _s22ElevationData.Add(177.8, new StorageEndCap { Chamber = 0.1543, EndCap = 0.0351 });
                    _s22ElevationData.Add(203.2, new StorageEndCap { Chamber = 0.1758, EndCap = 0.0399 });
                    _s22ElevationData.Add(228.6, new StorageEndCap { Chamber = 0.1974, EndCap = 0.0450 });
                    _s22ElevationData.Add(254, new StorageEndCap { Chamber = 0.2186, EndCap = 0.0498 });
                    _s22ElevationData.Add(279.4, new StorageEndCap { Chamber = 0.2396, EndCap = 0.0544 });
                    _s22ElevationData.Add(304.8, new StorageEndCap { Chamber = 0.2605, EndCap = 0.0592 });
                    _s22ElevationData.Add(330.2, new StorageEndCap { Chamber = 0.2815, EndCap = 0.0637 });
                    _s22ElevationData.Add(355.6, new StorageEndCap { Chamber = 0.3019, EndCap = 0.0682 });
                    _s22ElevationData.Add(381, new StorageEndCap { Chamber = 0.3222, EndCap = 0.0725 });
                    _s22ElevationData.Add(406.4, new StorageEndCap { Chamber = 0.3424, EndCap = 0.0767 });
                    _s22ElevationData.Add(431.8, new StorageEndCap { Chamber = 0.3622, EndCap = 0.0807 });
                    _s22ElevationData.Add(444.5, new StorageEndCap { Chamber = 0.3719, EndCap = 0.0827 });
                    _s22ElevationData.Add(457.2, new StorageEndCap { Chamber = 0.3817, EndCap = 0.0847 });
                    _s22ElevationData.Add(482.6, new StorageEndCap { Chamber = 0.4010, EndCap = 0.0883 });
                    _s22ElevationData.Add(508, new StorageEndCap { Chamber = 0.4199, EndCap = 0.0917 });
                    _s22ElevationData.Add(533.4, new StorageEndCap { Chamber = 0.4386, EndCap = 0.0949 });
                    _s22ElevationData.Add(558.8, new StorageEndCap { Chamber = 0.4568, EndCap = 0.0980 });
                    _s22ElevationData.Add(584.2, new StorageEndCap { Chamber = 0.4743, EndCap = 0.1005 });
                    _s22ElevationData.Add(609.6, new StorageEndCap { Chamber = 0.4916, EndCap = 0.1031 });
                    _s22ElevationData.Add(635, new StorageEndCap { Chamber = 0.5080, EndCap = 0.1053 });
                    _s22ElevationData.Add(660.4, new StorageEndCap { Chamber = 0.5239, EndCap = 0.1070 });
                    _s22ElevationData.Add(685.8, new StorageEndCap { Chamber = 0.5389, EndCap = 0.1085 });
                    _s22ElevationData.Add(711.2, new StorageEndCap { Chamber = 0.5533, EndCap = 0.1096 });
                    _s22ElevationData.Add(736.6, new StorageEndCap { Chamber = 0.5663, EndCap = 0.1104 });
                    _s22ElevationData.Add(762, new StorageEndCap { Chamber = 0.5785, EndCap = 0.1113 });
                    _s22ElevationData.Add(787.4, new StorageEndCap { Chamber = 0.5893, EndCap = 0.1119 });
                    _s22ElevationData.Add(812.8, new StorageEndCap { Chamber = 0.5986, EndCap = 0.1121 });
                    _s22ElevationData.Add(838.2, new StorageEndCap { Chamber = 0.6054, EndCap = 0.1124 });
                    _s22ElevationData.Add(863.6, new StorageEndCap { Chamber = 0.6091, EndCap = 0.1126 });
                    // Volumes rise to the 889 row, numerically Height (0.889) times 1000. Only the
                    // final row at 914.4 is zero, so any elevation of 914.4 or more returns zero
                    // volumes.
                    _s22ElevationData.Add(889, new StorageEndCap { Chamber = 0.6108, EndCap = 0.1127 });
                    _s22ElevationData.Add(914.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                }
                return _s22ElevationData;
            }
        }

        /// <summary>
        /// Picks the row whose key is the greatest not exceeding elevation and returns it
        /// unchanged, with no interpolation. For example, 500 selects 482.6 and returns Chamber
        /// 0.4010, EndCap 0.0883, while exactly 889 returns 0.6108 and 0.1127.
        /// </summary>
        public override StorageEndCap getS22StorageValue(double elevation)
        {
            StorageEndCap retVal = null;
            // Zero stands for "nothing matched": with no zero key, elevations below 25.4,
            // negatives and NaN leave key at 0, the second pass matches nothing, and the result is
            // null.
            double key = 0;
            foreach (KeyValuePair<double, StorageEndCap> entry in S22ElevationLookup)
            {
                // A later qualifying entry overwrites an earlier one. Because the rows were added
                // in ascending order and enumerate in that order, the surviving key is the largest
                // one at or below elevation.
                if (entry.Key <= elevation)
                {
                    key = entry.Key;
                }
            }
            foreach (KeyValuePair<double, StorageEndCap> entry in S22ElevationLookup)
            {
                // Comparing doubles exactly is sound here, since key was assigned straight from
                // one of these keys.
                if (entry.Key == key)
                {
                    retVal = entry.Value;
                }
            }
            // The caller receives the cached StorageEndCap instance, a class since it accepts
            // null, so changes to it carry into the table for every later lookup.
            return retVal;
        }

        #endregion
    }
}

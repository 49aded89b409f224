/*
 * Describes one fixed chamber model. It overrides the base unit's dimension properties with
 * constants and supplies an elevation-to-storage table. The table is built on the first read of
 * C10ElevationLookup and cached in _c10ElevationData, so every later read returns the same
 * dictionary instance. getC10StorageValue reads the table through that property, so it needs no
 * prior call to build it, and returns the row at the highest tabulated elevation at or below the
 * one given. Only the C10 table members of TritonUnit are overridden here; the M6, S22 and S29
 * members keep their base versions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.Triton
{
    /// <summary>
    /// Description of SuuWinC10.
    /// </summary>
    public class C10Unit : TritonUnit
    {
        //Propeties

        #region Privates

        public Dictionary<double, StorageEndCap> _c10ElevationData;
        #endregion

        #region Publics

        /// <summary>
        /// Each dimension override below returns a fixed literal from its getter, so every instance
        /// reports the same values whatever state the object holds.
        /// </summary>
        [RecordSave(Hsp2Variable = "CHMWIDTH", Schema = "")]
        public override decimal ChamberWidth
        {
            get { return 1.008M; }
        }


        [RecordSave(Hsp2Variable = "UHEIGHT", Schema = "")]
        public override decimal Height
        {
            get { return 0.635M; }
        }


        [RecordSave(Hsp2Variable = "CHLNGTH", Schema = "")]
        public override decimal ChamberLength
        {
            get { return 0.751M; }
        }


        [RecordSave(Hsp2Variable = "ENDCAPLN", Schema = "")]
        public override decimal EndCapLength
        {
            get { return 0.203M; }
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
            get { return 0.6519M; }
        }


        [RecordSave(Hsp2Variable = "UNITAREA", Schema = "")]
        public override decimal EndCapVolume
        {
            get { return 0.324M; }
        }


        /// <summary>
        /// Class Data for Elevation Value versus Global Storage
        /// for lookup and interpolation purposes
        /// Data is given in mm and m3
        /// </summary>
        public override Dictionary<double, StorageEndCap> C10ElevationLookup
        {
            get
            {
                // The rows are created only while the cache field is null. The field is public, so
                // setting it to null makes the next read rebuild the default rows, and rows other
                // code adds or removes persist for later lookups.
                if (_c10ElevationData == null)
                {
                    _c10ElevationData = new Dictionary<double, StorageEndCap>();
                    // Keys are elevations in millimetres, spaced 25.4 apart, plus one extra row at
                    // 444.5 halfway between 431.8 and 457.2. Dictionary.Add throws
                    // ArgumentException on a repeated key, so every key here must stay unique.
                    _c10ElevationData.Add(25.4, new StorageEndCap { Chamber = 0.0171, EndCap = 0.0029 });
                    _c10ElevationData.Add(50.8, new StorageEndCap { Chamber = 0.0338, EndCap = 0.0057 });
                    _c10ElevationData.Add(76.2, new StorageEndCap { Chamber = 0.0501, EndCap = 0.0084 });
                    _c10ElevationData.Add(101.6, new StorageEndCap { Chamber = 0.0661, EndCap = 0.0110 });
                    _c10ElevationData.Add(127, new StorageEndCap { Chamber = 0.0817, EndCap = 0.0134 });
                    _c10ElevationData.Add(152.4, new StorageEndCap { Chamber = 0.0968, EndCap = 0.0158 });
                    _c10ElevationData.Add(177.8, new StorageEndCap { Chamber = 0.1115, EndCap = 0.0180 });
                    _c10ElevationData.Add(203.2, new StorageEndCap { Chamber = 0.1258, EndCap = 0.0201 });
                    _c10ElevationData.Add(228.6, new StorageEndCap { Chamber = 0.1397, EndCap = 0.0220 });
                    _c10ElevationData.Add(254, new StorageEndCap { Chamber = 0.1531, EndCap = 0.0238 });
                    _c10ElevationData.Add(279.4, new StorageEndCap { Chamber = 0.1660, EndCap = 0.0255 });
                    _c10ElevationData.Add(304.8, new StorageEndCap { Chamber = 0.1784, EndCap = 0.0270 });
                    _c10ElevationData.Add(330.2, new StorageEndCap { Chamber = 0.1903, EndCap = 0.0284 });
                    _c10ElevationData.Add(355.6, new StorageEndCap { Chamber = 0.2018, EndCap = 0.0296 });
                    _c10ElevationData.Add(381, new StorageEndCap { Chamber = 0.2126, EndCap = 0.0306 });
                    _c10ElevationData.Add(406.4, new StorageEndCap { Chamber = 0.2228, EndCap = 0.0315 });
                    _c10ElevationData.Add(431.8, new StorageEndCap { Chamber = 0.2325, EndCap = 0.0323 });
                    _c10ElevationData.Add(444.5, new StorageEndCap { Chamber = 0.2369, EndCap = 0.0326 });
                    _c10ElevationData.Add(457.2, new StorageEndCap { Chamber = 0.2414, EndCap = 0.0329 });
                    _c10ElevationData.Add(482.6, new StorageEndCap { Chamber = 0.2497, EndCap = 0.0334 });
                    _c10ElevationData.Add(508, new StorageEndCap { Chamber = 0.2571, EndCap = 0.0337 });
                    _c10ElevationData.Add(533.4, new StorageEndCap { Chamber = 0.2637, EndCap = 0.0339 });
                    _c10ElevationData.Add(558.8, new StorageEndCap { Chamber = 0.2693, EndCap = 0.0341 });
                    _c10ElevationData.Add(584.2, new StorageEndCap { Chamber = 0.2736, EndCap = 0.0342 });
                    _c10ElevationData.Add(609.6, new StorageEndCap { Chamber = 0.2761, EndCap = 0.0342 });
                    _c10ElevationData.Add(635, new StorageEndCap { Chamber = 0.2772, EndCap = 0.0343 });
                    // From 660.4 upward both volumes are zero. The last nonzero row is at 635,
                    // numerically Height (0.635) times 1000, so a lookup above that elevation gets
                    // a zero row, not the top volumes.
                    _c10ElevationData.Add(660.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(685.8, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(711.2, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(736.6, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(762, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(787.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(812.8, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(838.2, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(863.6, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(889, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _c10ElevationData.Add(914.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                }
                return _c10ElevationData;
            }
        }

        /// <summary>
        /// Performs a step lookup with no blending between rows: elevation, in the same millimetres
        /// as the keys, selects the largest key not above it. For example, 100 selects 76.2 and
        /// returns Chamber 0.0501, EndCap 0.0084, while exactly 101.6 returns 0.0661 and 0.0110.
        /// </summary>
        public override StorageEndCap getC10StorageValue(double elevation)
        {
            StorageEndCap retVal = null;
            // Zero marks "no row found": no key is 0, so an elevation below 25.4, a negative value
            // or NaN leaves key at 0 and the method returns null, which callers must handle.
            double key = 0;
            foreach (KeyValuePair<double, StorageEndCap> entry in C10ElevationLookup)
            {
                // Each match overwrites the previous one, so key ends as the last qualifying key
                // in enumeration order. It is the largest such key only while the rows enumerate
                // in the ascending order they were added. Any elevation of 914.4 or more selects
                // the zero row at 914.4.
                if (entry.Key <= elevation)
                {
                    key = entry.Key;
                }
            }
            foreach (KeyValuePair<double, StorageEndCap> entry in C10ElevationLookup)
            {
                // An exact double comparison finds the row because key was copied from this same
                // dictionary's keys.
                if (entry.Key == key)
                {
                    retVal = entry.Value;
                }
            }
            // retVal is the table's own StorageEndCap object (a class, since it accepts null), so
            // changing its Chamber or EndCap alters the cached row for every later lookup.
            return retVal;
        }

        #endregion
    }
}

/*
 * Describes one fixed chamber model. It overrides the base unit's dimension properties with
 * constant values and adds a lazily built elevation-to-storage table. M6ElevationLookup fills
 * _m6ElevationData on its first read and hands back that same dictionary afterwards.
 * getM6StorageValue always goes through the property, so the table exists before the search, and
 * returns the row at the highest tabulated elevation at or below its argument. The C10, S22 and
 * S29 table members are not overridden here and keep the versions declared in TritonUnit.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.Triton
{
    /// <summary>
    /// Description of M6.
    /// </summary>
    public class M6Unit : TritonUnit
    {
        //Propeties

        #region Privates
        public Dictionary<double, StorageEndCap> _m6ElevationData;
        #endregion

        #region Publics

        /// <summary>
        /// Every dimension override below only returns a literal, so all instances of this class
        /// report identical dimensions.
        /// </summary>
        [RecordSave(Hsp2Variable = "CHMWIDTH", Schema = "")]
        public override decimal ChamberWidth
        {
            get { return  0.854M; }
        }


        [RecordSave(Hsp2Variable = "UHEIGHT", Schema = "")]
        public override decimal Height
        {
            get { return  0.445M; }
        }


        [RecordSave(Hsp2Variable = "CHLNGTH", Schema = "")]
        public override decimal ChamberLength
        {
            get { return  0.751M; }
        }


        [RecordSave(Hsp2Variable = "ENDCAPLN", Schema = "")]
        public override decimal EndCapLength
        {
            get { return  0.182M; }
        }


        [RecordSave(Hsp2Variable = "EMBEDA", Schema = "")]
        public override decimal AboveDepth
        {
            get { return  0.003M; }
        }


        [RecordSave(Hsp2Variable = "EMBEDB", Schema = "")]
        public override decimal BelowDepth
        {
            get { return  0.003M; }
        }


        [RecordSave(Hsp2Variable = "ENDSTONE", Schema = "")]
        public override decimal EndStone
        {
            get { return  0.305M; }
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
            get { return 0.5418M; }
        }


        [RecordSave(Hsp2Variable = "UNITAREA", Schema = "")]
        public override decimal EndCapVolume
        {
            get { return 0.2466M; }
        }


        /// <summary>
        /// Class Data for Elevation Value versus Global Storage
        /// for lookup and interpolation purposes
        /// Data is given in mm and m3
        /// </summary>
        public override Dictionary<double, StorageEndCap> M6ElevationLookup
        {
            get
            {
                // The table is filled once, when the public cache field is null. Clearing that
                // field forces a rebuild on the next read, and edits other code makes to the
                // dictionary stay visible to every later lookup.
                if (_m6ElevationData == null)
                {
                    _m6ElevationData = new Dictionary<double, StorageEndCap>();
                    // Keys are millimetre elevations at steps of 25.4, plus a half-step row at
                    // 444.5. Add throws on a repeated key, so no key may be listed twice.
                    _m6ElevationData.Add(25.4, new StorageEndCap { Chamber = 0.0141, EndCap = 0.0020 });
                    _m6ElevationData.Add(50.8, new StorageEndCap { Chamber = 0.0277, EndCap = 0.0039 });
                    _m6ElevationData.Add(76.2, new StorageEndCap { Chamber = 0.0409, EndCap = 0.0056 });
                    _m6ElevationData.Add(101.6, new StorageEndCap { Chamber = 0.0535, EndCap = 0.0072 });
                    _m6ElevationData.Add(127, new StorageEndCap { Chamber = 0.0657, EndCap = 0.0086 });
                    _m6ElevationData.Add(152.4, new StorageEndCap { Chamber = 0.0774, EndCap = 0.0099 });
                    _m6ElevationData.Add(177.8, new StorageEndCap { Chamber = 0.0885, EndCap = 0.0110 });
                    _m6ElevationData.Add(203.2, new StorageEndCap { Chamber = 0.0991, EndCap = 0.0120 });
                    _m6ElevationData.Add(228.6, new StorageEndCap { Chamber = 0.1090, EndCap = 0.0128 });
                    _m6ElevationData.Add(254, new StorageEndCap { Chamber = 0.1183, EndCap = 0.0135 });
                    _m6ElevationData.Add(279.4, new StorageEndCap { Chamber = 0.1269, EndCap = 0.0140 });
                    _m6ElevationData.Add(304.8, new StorageEndCap { Chamber = 0.1348, EndCap = 0.0144 });
                    _m6ElevationData.Add(330.2, new StorageEndCap { Chamber = 0.1418, EndCap = 0.0147 });
                    _m6ElevationData.Add(355.6, new StorageEndCap { Chamber = 0.1479, EndCap = 0.0149 });
                    _m6ElevationData.Add(381, new StorageEndCap { Chamber = 0.1529, EndCap = 0.0150 });
                    _m6ElevationData.Add(406.4, new StorageEndCap { Chamber = 0.1563, EndCap = 0.0151 });
                    _m6ElevationData.Add(431.8, new StorageEndCap { Chamber = 0.1581, EndCap = 0.0151 });
                    // The last nonzero row sits at 444.5, numerically Height (0.445) times 1000.
                    // Every key from 457.2 upward holds zero volumes, so a lookup at or above
                    // 457.2 returns a zero row rather than the full volumes of 0.1585 and 0.0151.
                    _m6ElevationData.Add(444.5, new StorageEndCap { Chamber = 0.1585, EndCap = 0.0151 });
                    _m6ElevationData.Add(457.2, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(482.6, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(508, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(533.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(558.8, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(584.2, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(609.6, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(635, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(660.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(685.8, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(711.2, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(736.6, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(762, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(787.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(812.8, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(838.2, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(863.6, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(889, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                    _m6ElevationData.Add(914.4, new StorageEndCap { Chamber = 0.0000, EndCap = 0.0000 });
                }
                return _m6ElevationData;
            }
        }

        /// <summary>
        /// Returns the stored row for the largest key not greater than elevation, without
        /// interpolating. For example, 300 selects 279.4 (Chamber 0.1269, EndCap 0.0140), 450
        /// selects 444.5 (0.1585, 0.0151), and 460 selects the zero row at 457.2.
        /// </summary>
        public override StorageEndCap getM6StorageValue(double elevation)
        {
            StorageEndCap retVal = null;
            // Zero is not a key, so if no key qualifies the second pass finds nothing and null is
            // returned. This happens for an elevation under 25.4, a negative value or NaN, since
            // every comparison with NaN is false.
            double key = 0;
            foreach (KeyValuePair<double, StorageEndCap> entry in M6ElevationLookup)
            {
                // Later qualifying entries replace earlier ones. The final key is therefore the
                // largest one only because the rows enumerate in their ascending insertion order.
                // Elevations of 914.4 and above land on the last row.
                if (entry.Key <= elevation)
                {
                    key = entry.Key;
                }
            }
            foreach (KeyValuePair<double, StorageEndCap> entry in M6ElevationLookup)
            {
                // Exact equality works here because key holds a value taken from this dictionary's
                // own keys.
                if (entry.Key == key)
                {
                    retVal = entry.Value;
                }
            }
            // The returned StorageEndCap is the cached object itself, a reference type since it
            // accepts null, so modifying it changes the table for all later calls.
            return retVal;
        }

        #endregion
    }
}

/*
 * Fixed dimensions for the Triton S29 chamber, plus a lookup from elevation to storage. The
 * dimension properties return constants. S29StorageValue builds a 37-entry table on first read and
 * caches it in a public field. getS29StorageValue walks that table and returns the entry at the
 * greatest key not above a given elevation, without interpolating between rows.
 */
using System;
using System.Collections.Generic;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.Triton
{
    public class S29Unit : TritonUnit
    {
        /// <summary>
        /// Cache for S29StorageValue; it stays null until that property is first read. Because the
        /// field is public, whatever is assigned here is what the property and the lookup return
        /// afterwards. Setting it to null makes the next read rebuild the table.
        /// </summary>
        public Dictionary<double, StorageEndCap> _s29ElevationData;

        #region "Attribute Properties"
        public override decimal ChamberWidth
        {
            get { return Convert.ToDecimal(1.499); }
        }

        public override decimal Height
        {
            get { return (Convert.ToDecimal(.914)); }
        }

        public override decimal ChamberLength
        {
            get { return Convert.ToDecimal(.847); }
        }

        public override decimal EndCapLength
        {
            get { return Convert.ToDecimal(.142); }
        }

        public override decimal AboveDepth
        {
            get { return Convert.ToDecimal(.003); }
        }

        public override decimal BelowDepth
        {
            get { return Convert.ToDecimal(.003); }
        }

        public override decimal EndStone
        {
            get { return Convert.ToDecimal(.305); }
        }

        public override decimal SideStone
        {
            get { return Convert.ToDecimal(.305); }
        }

        public override decimal LegDistance
        {
            get { return Convert.ToDecimal(.006); }
        }

        /// <summary>
        /// ChamberVolume and EndCapVolume are fixed literals, not derived from the dimensions above
        /// or from the elevation table.
        /// </summary>
        public override decimal ChamberVolume
        {
            get { return Convert.ToDecimal(.9182); }
        }

        public override decimal EndCapVolume
        {
            get { return Convert.ToDecimal(.3072); }
        }

        public override Dictionary<double, StorageEndCap> S29StorageValue
        {
            get
            {
                // The table is built once per instance, so later reads return the same dictionary
                // and the same StorageEndCap objects.
                if (_s29ElevationData == null)
                {
                    _s29ElevationData = new Dictionary<double, StorageEndCap>();
                    // Keys are added in ascending order, mostly 25.4 apart from 25.4 to 914.4,
                    // with one extra row at 444.5 between 431.8 and 457.2. getS29StorageValue
                    // depends on this ascending order. Add throws on a duplicate key, so any new
                    // row needs a key not already present.
                    _s29ElevationData.Add(25.4, new StorageEndCap { Chamber = .0278, EndCap = .0017 });
                    _s29ElevationData.Add(50.8, new StorageEndCap { Chamber = .0552, EndCap = .0031 });
                    _s29ElevationData.Add(76.2, new StorageEndCap { Chamber = .0827, EndCap = .0045 });
                    _s29ElevationData.Add(101.6, new StorageEndCap { Chamber = .1099, EndCap = .0059 });
                    _s29ElevationData.Add(127.0, new StorageEndCap { Chamber = .1371, EndCap = .0071 });
                    _s29ElevationData.Add(152.4, new StorageEndCap { Chamber = .1640, EndCap = .0085 });
                    _s29ElevationData.Add(177.8, new StorageEndCap { Chamber = .1909, EndCap = .0099 });
                    _s29ElevationData.Add(203.2, new StorageEndCap { Chamber = .2175, EndCap = .0110 });
                    _s29ElevationData.Add(228.6, new StorageEndCap { Chamber = .2441, EndCap = .0122 });
                    _s29ElevationData.Add(254.0, new StorageEndCap { Chamber = .2704, EndCap = .0133 });
                    _s29ElevationData.Add(279.4, new StorageEndCap { Chamber = .2968, EndCap = .0144 });
                    _s29ElevationData.Add(304.8, new StorageEndCap { Chamber = .3228, EndCap = .0156 });
                    _s29ElevationData.Add(330.2, new StorageEndCap { Chamber = .3486, EndCap = .0164 });
                    _s29ElevationData.Add(355.6, new StorageEndCap { Chamber = .3741, EndCap = .0176 });
                    _s29ElevationData.Add(381.0, new StorageEndCap { Chamber = .3993, EndCap = .0184 });
                    _s29ElevationData.Add(406.4, new StorageEndCap { Chamber = .4242, EndCap = .0193 });
                    _s29ElevationData.Add(431.8, new StorageEndCap { Chamber = .4488, EndCap = .0204 });
                    _s29ElevationData.Add(444.5, new StorageEndCap { Chamber = .4610, EndCap = .0210 });
                    _s29ElevationData.Add(457.2, new StorageEndCap { Chamber = .4732, EndCap = .0207 });
                    _s29ElevationData.Add(482.6, new StorageEndCap { Chamber = .4970, EndCap = .0218 });
                    _s29ElevationData.Add(508.0, new StorageEndCap { Chamber = .5207, EndCap = .0227 });
                    _s29ElevationData.Add(533.4, new StorageEndCap { Chamber = .5437, EndCap = .0232 });
                    _s29ElevationData.Add(558.8, new StorageEndCap { Chamber = .5666, EndCap = .0238 });
                    _s29ElevationData.Add(584.2, new StorageEndCap { Chamber = .5887, EndCap = .0246 });
                    _s29ElevationData.Add(609.6, new StorageEndCap { Chamber = .6102, EndCap = .0252 });
                    _s29ElevationData.Add(635.0, new StorageEndCap { Chamber = .6312, EndCap = .0255 });
                    _s29ElevationData.Add(660.4, new StorageEndCap { Chamber = .6513, EndCap = .0261 });
                    _s29ElevationData.Add(685.8, new StorageEndCap { Chamber = .6708, EndCap = .0266 });
                    _s29ElevationData.Add(711.2, new StorageEndCap { Chamber = .6889, EndCap = .0269 });
                    _s29ElevationData.Add(736.6, new StorageEndCap { Chamber = .7062, EndCap = .0272 });
                    _s29ElevationData.Add(762.0, new StorageEndCap { Chamber = .7224, EndCap = .0278 });
                    _s29ElevationData.Add(787.4, new StorageEndCap { Chamber = .7371, EndCap = .0280 });
                    _s29ElevationData.Add(812.8, new StorageEndCap { Chamber = .7498, EndCap = .0283 });
                    _s29ElevationData.Add(838.2, new StorageEndCap { Chamber = .7609, EndCap = .0286 });
                    _s29ElevationData.Add(863.6, new StorageEndCap { Chamber = .7685, EndCap = .0287 });
                    _s29ElevationData.Add(889.0, new StorageEndCap { Chamber = .7728, EndCap = .0290 });
                    _s29ElevationData.Add(914.4, new StorageEndCap { Chamber = .7745, EndCap = .0292 });


                }
                return _s29ElevationData;
            }

        }
        #endregion

        #region "Public Methods"
        public override StorageEndCap getS29StorageValue(double elevation)
        {
            StorageEndCap _storageEndCap = null;
            // Zero means no row was found, since no key is 0. For an elevation below 25.4, a
            // negative one, or NaN, the second loop matches nothing and null is returned.
            double _lastElevation = 0;

            // The loop keeps overwriting with each key not above elevation, and the keys were
            // added in ascending order, so the last one kept is the greatest. Example: 100 passes
            // 25.4, 50.8 and 76.2 and ends on 76.2, giving Chamber .0827 and EndCap .0045. An
            // elevation of 1000 ends on 914.4, so any higher elevation gets the top row.
            foreach (KeyValuePair<double, StorageEndCap> item in S29StorageValue)
            {
                if (item.Key <= elevation)
                {
                    _lastElevation = item.Key;
                }

            }

            // A second pass fetches the value for the chosen key. Exact equality works here
            // because _lastElevation was copied from a key, not computed.
            foreach (KeyValuePair<double, StorageEndCap> item in S29StorageValue)
            {
                if (item.Key == _lastElevation)
                {
                    _storageEndCap = item.Value;
                }

            }

            // The returned object is the one held in the cached table, so changing its Chamber or
            // EndCap alters later lookups on this unit.
            return _storageEndCap;
        }
        #endregion

    }

}

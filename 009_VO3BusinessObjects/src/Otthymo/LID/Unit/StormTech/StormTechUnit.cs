/*
 * Base class for the StormTech chamber types, and a lookup that maps a StormTechUnitType to one
 * concrete unit's figures. Each getUnit method tests the type in turn, builds a new unit of the
 * matching class, and returns one property from it; it reads nothing from the instance it is
 * called on. Height and Area are stored auto-properties here, but DC780Unit and the SC units
 * override their getters with constants.
 */
using System.Collections.Generic;


namespace VO3.BusinessObjects.Otthymo.LID.Unit.StormTech
{
    public class StormTechUnit : global::VO3.BusinessObjects.Otthymo.LID.StormTech 
    {
        public static double _unitEndCapArea;
        public override decimal Height { get; set; }
        public virtual double Area { get; set; }
        public virtual double EndCapArea { get; set; }

        public virtual Dictionary<int, double> MetricEndCapDetails { get { return null; } }
        /// <summary>
        /// Both tables return null at this level, so a caller holding a unit that does not override
        /// them must check for null.
        /// </summary>
        public virtual Dictionary<int, double> MetricDetails { get { return null; } }

        public virtual decimal getUnitHeight(StormTechUnitType _unitType)
        {
            // Any value not tested above falls to the final else and gets MC4500Unit's height, not
            // just MC4500 itself; getUnitArea follows the same pattern.
            if (_unitType == StormTechUnitType.SC160)
                return new SC160Unit().Height;
            else if (_unitType == StormTechUnitType.SC310)
                return new SC310Unit().Height;
            else if (_unitType == StormTechUnitType.SC740)
                return new SC740Unit().Height;
            else if (_unitType == StormTechUnitType.DC780)
                return new DC780Unit().Height;
            else if (_unitType == StormTechUnitType.MC3500)
                return new MC3500Unit().Height;
            else
                return new MC4500Unit().Height;
        }
        public virtual double getUnitArea(StormTechUnitType _unitType)
        {
            if (_unitType == StormTechUnitType.SC160)
                return new SC160Unit().Area;
            else if (_unitType == StormTechUnitType.SC310)
                return new SC310Unit().Area;
            else if (_unitType == StormTechUnitType.SC740)
                return new SC740Unit().Area;
            else if (_unitType == StormTechUnitType.DC780)
                return new DC780Unit().Area;
            else if (_unitType == StormTechUnitType.MC3500)
                return new MC3500Unit().Area;
            else
                return new MC4500Unit().Area;
        }

        /// <summary>
        /// Only MC3500 and MC4500 assign a value; other types return 0.0.
        /// </summary>
        public virtual double getUnitEndCapArea(StormTechUnitType _unitType)
        {
            double unitEndCapArea = 0.0;
            if (_unitType == StormTechUnitType.MC3500)
                unitEndCapArea = new MC3500Unit().EndCapArea;
            else if (_unitType == StormTechUnitType.MC4500)
                unitEndCapArea = new MC4500Unit().EndCapArea;

            return unitEndCapArea;
        }
    }
}

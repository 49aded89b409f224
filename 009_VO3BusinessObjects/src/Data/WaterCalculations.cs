/*
 * Holds a WaterBalance and a WaterQuality result together; both stay null until set.
 */
using VO3.BusinessObjects.COtthymo;

namespace VO3.BusinessObjects.Data
{
    public class WaterCalculations
    {
        public WaterBalance WaterBalance { get; set; }

        public COtthymo.WaterQuality WaterQuality { get; set; }

        public WaterCalculations()
        {
        }
    }
}

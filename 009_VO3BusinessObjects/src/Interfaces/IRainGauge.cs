/*
 * Links an item to a RainGauge and a settable integer storm index.
 */
namespace VO3.BusinessObjects.Interfaces
{
    public interface IRainGauge
    {
        RainGauge RainGauge
        {
            get;
            set;
        }

        int StormIndex
        {
            get;
            set;
        }
    }
}

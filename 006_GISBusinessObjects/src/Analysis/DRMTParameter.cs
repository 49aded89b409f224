/*
 * One sensor's id, position and station name; Equals compares SensorId only, and DRMT reads Long
 * as X, Lat as Y.
 */
namespace GIS.BusinessObjects.Analysis
{
    public class DRMTParameter
    {
        public long SensorId { get; set; }
        public double Long { get; set; }
        public double Lat { get; set; }
        public string StationName { get; set; }

        public bool Equals(DRMTParameter other)
        {
            if(other == null) { return false; }
            return (other.SensorId == SensorId);
        }
    }
}

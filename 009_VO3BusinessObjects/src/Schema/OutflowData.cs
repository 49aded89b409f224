/*
 * An immutable pair of a DT value and an outflow, set once through the constructor.
 */
namespace VO3.BusinessObjects.Schema
{
    public class OutflowData
    {
        public double DT { get; private set; }
        public double Outflow { get; private set; }
        public OutflowData(double dt, double outflow)
        {
            DT = dt;
            Outflow = outflow;
        }
    }
}

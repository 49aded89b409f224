/*
 * A mutable holder of a chamber value and an end-cap value.
 */
namespace VO3.BusinessObjects.Schema
{
    public class StorageEndCap
    {
        public double Chamber { get; set; }
        public double EndCap { get; set; }

        public StorageEndCap()
        {
        }
    }
}

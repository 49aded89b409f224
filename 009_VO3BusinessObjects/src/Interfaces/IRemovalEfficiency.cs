/*
 * Exposes settable TSS and TP removal efficiencies as doubles; the interface itself sets no range
 * or unit.
 */
namespace VO3.BusinessObjects.Interfaces
{
    public interface IRemovalEfficiency
    {
        double TSSRemovalEfficiency
        {
            get;
            set;
        }
            
        double TPRemovalEfficiency
        {
            get;
            set;
        }
            
    }
}

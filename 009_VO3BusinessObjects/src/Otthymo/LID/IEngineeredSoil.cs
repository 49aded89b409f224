/*
 * Describes an engineered soil layer by six settable decimals: porosity, infiltration, moisture,
 * and the depth, width and length of the layer. No units or ranges are enforced here.
 */
namespace VO3.BusinessObjects.Otthymo.LID
{
    public interface IEngineeredSoil
    {
        decimal EngineeredPorosity
        {
            get;
            set;
        }

        decimal EngineeredInfil
        {
            get;
            set;
        }

        decimal EngineeredMoisture
        {
            get;
            set;
        }

        decimal EngineeredDepth
        {
            get;
            set;
        }

        decimal EngineeredWidth
        {
            get;
            set;
        }

        decimal EngineeredLength
        {
            get;
            set;
        }

    }
}

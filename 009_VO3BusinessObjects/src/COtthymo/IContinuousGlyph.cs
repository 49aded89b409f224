/*
 * Exposes two settable integer indexes, one for temperature and one for evaporation.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public interface IContinuousGlyph
    {
        int TemperatureIndex
        {
            get;set;
        }
        int EvaporationIndex
        {
            get;set;
        }
    }
}

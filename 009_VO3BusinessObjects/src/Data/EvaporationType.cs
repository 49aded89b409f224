/*
 * Names the evaporation options, with NotUsed = 0 first so an unset value is NotUsed.
 */
namespace VO3.BusinessObjects.Data
{
    public enum EvaporationType
    {
        NotUsed,
        Lake,
        Pan,
        Potential,
        Monthly
    }

}

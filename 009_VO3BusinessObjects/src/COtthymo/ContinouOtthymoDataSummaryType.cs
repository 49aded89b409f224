/*
 * Names the two ways a summary combines values, Summation = 0 or Average = 1.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public enum ContinouOtthymoDataSummaryType
    {
        Summation,
        Average
    }
}

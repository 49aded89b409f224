/*
 * Gives a curve point as a settable X, Y pair of doubles.
 */
namespace VO3.BusinessObjects.SWMM
{
    public interface CurveEntryInterface
    {
        double X { get; set; }
        double Y { get; set; }
    }
}

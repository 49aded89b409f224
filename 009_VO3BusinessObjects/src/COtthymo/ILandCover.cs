/*
 * Exposes a land cover's type together with two settable decimal coefficients, a growth index pan
 * evaporation ratio and an ET opportunity coefficient.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public interface ILandCover
    {
        LandCoverType LandCoverType
        {
            get;set;
        }
        decimal GrowthIndexPanEvaporationRatio
        {
            get;
            set;
        }
        decimal ETOpportunityCoefficient
        {
            get;
            set;
        }
    }
}

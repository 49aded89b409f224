/*
 * Describes a soil by its texture and seven settable decimals: porosity, field capacity, wilting
 * point, saturated conductivity, percolation coefficient, wetting front suction head and
 * infiltration rate.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public interface ISoil
    {
        /// <summary>
        /// Texture uses the shared SoilTextureType, whose members start at 1, so an unset value of
        /// 0 names no texture.
        /// </summary>
        VO3.BusinessObjects.SoilTextureType Texture
        {
            get;
            set;
        }

        decimal TotalPorosity
        {
            get;
            set;
        }

        decimal FieldCapacity
        {
            get;
            set;
        }

        decimal WiltingPoint
        {
            get;
            set;
        }

        decimal SaturatedHydaulicConductivity
        {
            get;
            set;
        }

        decimal PercolationCoefficient
        {
            get;
            set;
        }
        decimal WettingFrontSuctionHead
        {
            get;
            set;
        }
        decimal SoilInfiltrationRate
        {
            get;
            set;
        }
    }
}

/*
 * Stands for a coordinate system with no definition: it passes factory code 0 to the base class
 * and describes itself with fixed text.
 */
using System.Runtime.Serialization;
using VO3.BusinessObjects.Properties;
using VALRENO;
using VO3.BusinessObjects.GIS.Geometry;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;


namespace VO3.BusinessObjects.GIS.Geometry.CoordinateSystem
{
    [DataContract]
    public class UnknownCS : BaseCoordinateSystem
    {
        public UnknownCS()
            : base(0)
        {
        }

        public override string Description
        {
            get { return "Unknown Coordinate System"; }
        }
    }
}

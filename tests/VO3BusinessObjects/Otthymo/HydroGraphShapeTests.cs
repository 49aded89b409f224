using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.Otthymo
{
    public class HydroGraphShapeTests
    {
        /// <summary>
        /// The map's Add > NasHyd hands the type to AddGlyphCommand, which captures the shape
        /// GetShapeType gives: a catchment's polygon, the area NasHyd.UpdateGeometryData reads.
        /// </summary>
        [Fact]
        public void NasHydIsDrawnAsAPolygon()
        {
            Assert.Equal(ShapeTypes.Polygons, ShapeTypeAttribute.GetShapeType(typeof(NasHyd)));
        }
    }
}

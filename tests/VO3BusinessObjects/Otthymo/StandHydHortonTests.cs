using System.Reflection;
using VO3.BusinessObjects;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.Otthymo
{
    public class StandHydHortonTests
    {
        /// <summary>
        /// A Horton StandHyd converted to continuous OTTHYMO or QUALHYMO takes its CN from Fc
        /// through the f0-to-CN table (Fc 9.5, 5.7, 2.5, 0.6 for CN 49, 69, 79, 84). StandHyd is a
        /// glyph, so the table's private helper is called directly.
        /// </summary>
        [Fact]
        public void HortonFcGivesTheTabulatedCurveNumber()
        {
            var getHortonFcCN = typeof(Unit).Assembly
                .GetType("VO3.BusinessObjects.Otthymo.HydroGraph.StandHyd+QUALHYMOParameter")
                .GetMethod("GetHortonFcCN", BindingFlags.Public | BindingFlags.Static);
            decimal Cn(decimal fc) => (decimal)getHortonFcCN.Invoke(null, new object[] { fc });

            Assert.Equal(49m, Cn(10m));
            Assert.Equal(77.4375m, Cn(3m));
            Assert.Equal(84m, Cn(0.3m));
        }
    }
}

/*
 * Checks two behaviours of CrossSection. A parabolic section exposes its top width through
 * Geometry2. A clone of a section whose transect is set only through OldTransect still carries
 * that transect when serialized.
 */
using System.IO;
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.SWMM
{
    public class CrossSectionTests
    {
        [Fact]
        public void AParabolicSectionReportsItsTopWidthAsGeometry2()
        {
            var section = new CrossSection { PipeShape = PipeShape.PARABOLIC, TopWidth = 3.0 };

            Assert.Equal(3.0, section.Geometry2);
        }

        [Fact]
        public void ACloneKeepsAnUnresolvedTransect()
        {
            var transect = new Transect();
            // A section read from a project file holds its transect by Id only.
            var section = new CrossSection { OldTransect = transect };

            var copy = section.Clone();

            // Serializing the copy and finding the transect's Id text in the XML shows that the
            // clone kept the link. The clone is not compared with the original field by field.
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(CrossSection)).WriteObject(stream, copy);
                Assert.Contains(transect.Id.ToString(), System.Text.Encoding.UTF8.GetString(stream.ToArray()));
            }
        }
    }
}

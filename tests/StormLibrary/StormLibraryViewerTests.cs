using System.Runtime.Serialization;
using StormLibrary.BusinessObjects;
using Xunit;

namespace VO3.Tests.StormLibraryBusinessObjects
{
    public class StormLibraryViewerTests
    {
        [Fact]
        public void IDFGroupUnderARainGauge_ParentGroup_IsTheGroupOfTheRainGauge()
        {
            // The constructors ask the library's EF context for a name, which cannot load under
            // Mono; the parent lookup does not use it.
            var group = (Group)FormatterServices.GetUninitializedObject(typeof(Group));
            var rainGauge = (RainGauge)FormatterServices.GetUninitializedObject(typeof(RainGauge));
            var idf = (IDFGroup)FormatterServices.GetUninitializedObject(typeof(IDFGroup));
            rainGauge.Group = group;
            idf.RainGauge = rainGauge;

            // The storms made from the IDF group's curves (Chicago, SCS, AES) go into this group.
            Assert.Null(idf.Group);
            Assert.Same(group, idf.getParentGroup());
        }
    }
}

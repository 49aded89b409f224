/*
 * Checks that a DataValue written and read back by DataContractSerializer keeps its date as a
 * count of minutes.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using VO3.BusinessObjects;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class DataValueTests
    {
        [Fact]
        public void ADeserializedValueKeepsItsMinutes()
        {
            var serializer = new DataContractSerializer(typeof(DataValue));
            var stream = new MemoryStream();
            // Writing to a memory stream and rewinding it to 0 lets ReadObject read the same bytes
            // back.
            serializer.WriteObject(stream, new DataValue(new DateTime(2000, 1, 1, 1, 0, 0), 5));
            stream.Position = 0;

            var copy = (DataValue)serializer.ReadObject(stream);

            // 730119 days from 1 January of year 1, and one hour.
            Assert.Equal(730119 * 1440 + 60, copy.DateTime_uint);
        }
    }
}

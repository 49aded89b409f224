/*
 * Builds a small SWMM 5 binary output file by hand and opens it with SWMMOutputReader. Element
 * series are looked up by name without regard to case, and a name that is absent gives null. Two
 * readers on different files keep separate offsets. A nonzero error flag in the file's trailer
 * makes OpenSwmmOutFile return false.
 */
using System;
using System.IO;
using System.Linq;
using VO3.BusinessObjects.SWMM;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.SWMM
{
    public class SWMMOutputReaderTests : IDisposable
    {
        /// <summary>
        /// The SWMM output magic number, written at both the start and the end of the file.
        /// </summary>
        private const int Magic = 516114522;
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".out");
        private readonly string _other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".out");

        public void Dispose()
        {
            File.Delete(_file);
            File.Delete(_other);
        }

        /// <summary>
        /// A SWMM 5 output file with 1 subcatchment (2 variables), 2 nodes (6), 1 link (5),
        /// 1 system variable and 2 report periods of 300 s from 2020-01-01. Every result value is
        /// 100 * period + 10 * element + variable, element numbered across the whole period block.
        /// </summary>
        private void WriteOutFile(int errorFlag, string path = null, string subcatchment = "S1")
        {
            using (var w = new BinaryWriter(File.Create(path ?? _file)))
            {
                w.Write(Magic); w.Write(51000); w.Write(0);
                // Element counts: 1 subcatchment, 2 nodes, 1 link and 0 pollutants.
                w.Write(1); w.Write(2); w.Write(1); w.Write(0);
                int idPos = (int)w.BaseStream.Position;
                foreach (var id in new[] { subcatchment, "J1", "Out1", "C1" })
                {
                    // Each ID is written as an int length followed by its characters, one byte
                    // each for these ASCII names.
                    w.Write(id.Length); w.Write(id.ToCharArray());
                }
                int inputPos = (int)w.BaseStream.Position;
                // Input property block, written as zeros: 3 + 10 + 11 four-byte words for the
                // subcatchment, node and link sections.
                w.Write(new byte[((1 + 2) + (3 * 2 + 4) + (5 * 1 + 6)) * 4]);
                // Variable code lists for subcatchments, nodes, links and the system, each written
                // as a count followed by the codes 0 to count-1.
                foreach (var count in new[] { 2, 6, 5, 1 })
                {
                    w.Write(count);
                    for (int i = 0; i < count; i++) w.Write(i);
                }
                // Start date as days since 1899-12-30, the date origin SWMM uses.
                w.Write((double)new DateTime(2020, 1, 1).Subtract(new DateTime(1899, 12, 30)).TotalDays);
                w.Write(300);
                int resultPos = (int)w.BaseStream.Position;
                for (int p = 0; p < 2; p++)
                {
                    w.Write(0d);
                    int element = 0;
                    // The two nodes each take a 6-value slot, so Out1 is element 2 and C1 is
                    // element 3. Out1 in period 1 gives 100 + 20 + v = 120 to 125, and C1 in
                    // period 0 gives 30 to 34.
                    foreach (var count in new[] { 2, 6, 6, 5, 1 })
                    {
                        for (int v = 0; v < count; v++) w.Write((float)(100 * p + 10 * element + v));
                        element++;
                    }
                }
                // Trailer: the ID, input and result offsets, the period count, the error flag, and
                // the magic number again.
                w.Write(idPos); w.Write(inputPos); w.Write(resultPos); w.Write(2); w.Write(errorFlag); w.Write(Magic);
            }
        }

        [Fact]
        public void ReadsTheSeriesOfOneElement()
        {
            WriteOutFile(0);
            var reader = new SWMMOutputReader();

            Assert.True(reader.OpenSwmmOutFile(_file));
            var node = reader.GetSwmmResult("OUT1", SWMMOutputReader.ResultType.NODE);

            Assert.Equal(2, node.Results.Rows.Count);
            // Rows are timed from the start date and the 300 s step, so row 1 falls at 00:10, two
            // steps in.
            Assert.Equal(new DateTime(2020, 1, 1, 0, 10, 0), node.Results.Rows[1][0]);
            Assert.Equal(new[] { 120f, 121f, 122f, 123f, 124f, 125f }, Enumerable.Range(1, 6).Select(j => (float)node.Results.Rows[1][j]));
            var link = reader.GetSwmmResult("c1", SWMMOutputReader.ResultType.LINK);
            Assert.Equal(new[] { 30f, 31f, 32f, 33f, 34f }, Enumerable.Range(1, 5).Select(j => (float)link.Results.Rows[0][j]));
            Assert.Null(reader.GetSwmmResult("J9", SWMMOutputReader.ResultType.NODE));
        }

        [Fact]
        public void EachReaderKeepsTheOffsetsOfItsOwnFile()
        {
            WriteOutFile(0);
            // The first ID, "Sub1", is two characters longer than "S1", so this file's input and
            // result offsets lie 2 bytes later.
            WriteOutFile(0, _other, "Sub1");
            var first = new SWMMOutputReader();

            Assert.True(first.OpenSwmmOutFile(_file));
            Assert.True(new SWMMOutputReader().OpenSwmmOutFile(_other));
            var node = first.GetSwmmResult("OUT1", SWMMOutputReader.ResultType.NODE);

            // 120 is Out1's period 1 value in the first file; reading it shows that opening the
            // second file left the first reader's offsets untouched.
            Assert.Equal(120f, (float)node.Results.Rows[1][1]);
        }

        [Fact]
        public void RefusesAFileWhoseRunEndedInError()
        {
            // The error flag is set in the trailer; the rest of the file is valid.
            WriteOutFile(1);

            Assert.False(new SWMMOutputReader().OpenSwmmOutFile(_file));
        }
    }
}

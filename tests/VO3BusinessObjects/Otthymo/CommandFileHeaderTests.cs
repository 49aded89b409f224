using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects.Otthymo
{
    /// <summary>
    /// The headers that Export and ExportQualhymo write, read back as Import.ReadOtthymo89 and
    /// ImportQualhymo.ReadQualhymo read them. The readers build a Scenario, which cannot load under
    /// Mono, so the OTTHYMO lines go through the importer's own line parser (JustStartCommand).
    /// </summary>
    public class CommandFileHeaderTests
    {
        private static readonly ResourceManager Resources =
            new ResourceManager("VO3.BusinessObjects.Properties.Resources", typeof(Import).Assembly);

        private static readonly MethodInfo JustStartCommand =
            typeof(Import).GetMethod("JustStartCommand", BindingFlags.NonPublic | BindingFlags.Static);

        private static readonly MethodInfo GetCommandName =
            typeof(Import).GetMethod("GetCommandName", BindingFlags.NonPublic | BindingFlags.Static);

        private static string[] Lines(string text)
        {
            return text.Replace("\r\n", "\n").Split('\n');
        }

        [Fact]
        public void OtthymoHeadersReadBackAsUnitPositionAndName()
        {
            // As Export.ExportScenario formats them: a metric scenario, a glyph at (100, 200).
            var file = Lines(string.Format(Resources.GetString("OTTHYMOEXPORT_FILEHEADER"),
                Convert.ToInt32(Unit.Metric).ToString(), 800 * 0.15077, 600 * 0.15077));
            var glyph = Lines(string.Format(Resources.GetString("OTTHYMOEXPORT_GLYPHHEADER"),
                100 * 0.15077, 200 * 0.15077, "Pond A"));

            // Line 1's first character is the unit; line 3, where parsing starts, holds no command.
            Assert.Equal((int)Unit.Metric, Convert.ToInt32(file[0].Substring(0, 1)));
            Assert.Equal(string.Empty, GetCommandName.Invoke(null, new object[] { file[2] }));

            var recordType = typeof(Import).GetNestedType("RecStruct", BindingFlags.NonPublic);
            object record = Activator.CreateInstance(recordType);
            recordType.GetField("label").SetValue(record, new System.Collections.Generic.List<string>());
            foreach (var line in glyph)
            {
                var args = new[] { record, line.Trim() };
                // Each header line is filed and more header lines are expected.
                Assert.True((bool)JustStartCommand.Invoke(null, args));
                record = args[0];
            }

            Assert.Equal("*%  15.077  30.154", recordType.GetField("position").GetValue(record));
            var label = ((System.Collections.Generic.List<string>)recordType.GetField("label").GetValue(record)).Single();
            Assert.Equal("Pond A", label.Substring(label.LastIndexOf("^") + 1));
        }

        [Fact]
        public void QualhymoHeaderIsTheTwentyThreeLinesTheReaderSkips()
        {
            // ReadQualhymo skips 23 lines that do not start with '*'; the glyph headers are comments.
            var file = Lines(Resources.GetString("QUALHYMOEXPORT_FILEHEADER"));
            var glyph = Lines(Resources.GetString("OTTHYMOEXPORT_GLYPHHEADER"));

            Assert.Equal(23, file.Count(line => !line.Trim().StartsWith("*")));
            Assert.All(glyph, line => Assert.StartsWith("*", line));
        }
    }
}

/*
 * Links a glyph to the start and end offsets of its detail section and its summary section in text
 * output. SimulationRun keeps these records and saves them to the run's .simText file.
 */
namespace VO3.BusinessObjects
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    using System.Xml.Serialization;
    using VO3.BusinessObjects;
    using VALRENO;

    [DataContract]
    public class SimulationTextSummary : VALRENOObject
    {
        public SimulationTextSummary()
        {
        }

        [DataMember]
        [Browsable(false)]
        public Guid GlyphID { get; set; }

        [DataMember]
        [Browsable(false)]
        public long DetailStartOffset { get; set; }

        [DataMember]
        [Browsable(false)]
        public long DetailEndOffset { get; set; }

        [DataMember]
        [Browsable(false)]
        public long SummaryStartOffset { get; set; }

        [DataMember]
        [Browsable(false)]
        public long SummaryEndOffset { get; set; }
    }
}

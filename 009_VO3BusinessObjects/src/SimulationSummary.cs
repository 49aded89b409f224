/*
 * Base type for one element's result series within a run, found by GlyphId with an optional
 * ChildGlyphId. The flow values are not data members; they live in the run's ArrayWriter under
 * this summary's Id. GetOutflowData turns them into points scaled by OutflowFactor. Each point is
 * timed either as hours from zero or as dates after StartDate. The constructor is protected, so
 * instances come from the subclasses listed as known types.
 */
namespace VO3.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALRENO;
    using VO3.BusinessObjects.Schema;
    using VO3.BusinessObjects.Otthymo;
    using VO3.BusinessObjects.Qualhymo;
    using VO3.BusinessObjects.COtthymo;

    [DataContract]
    [KnownType(typeof(WaterQualitySimulationSummaryContinuousOtthymo))]
    [KnownType(typeof(WaterQualitySimulationSummaryOtthymo))]
    [KnownType(typeof(SimulationSummaryOtthymo))]
    [KnownType(typeof(SimulationSummaryQualhymo))]
    [KnownType(typeof(SimulationSummaryContinuousOtthymo))]
    public class SimulationSummary : VALRENOObject
    {
        /// <summary>
        /// Key for the flow values in Run.ArrayWriter; the constructor assigns a fresh one to each
        /// instance.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public Guid Id { get; set; }

        /// <summary>
        /// Not a data member, so after deserialization Run is null until assigned. In that state
        /// OutFlow returns an empty array, and setting OutFlow throws a NullReferenceException.
        /// </summary>
        [Browsable(false)]
        public Interfaces.IRunSimulationSummary Run { get; set; }

        [DataMember]
        [Browsable(false)]
        public int NHYD { get; set; }

        [DataMember]
        [Browsable(false)]
        public Guid? ChildGlyphId { get; set; }

        /// <summary>
        /// Serialized under the name "ParentGlyphId", so stored files use that key whatever the
        /// property is called.
        /// </summary>
        [DataMember(Name = "ParentGlyphId")]
        [Browsable(false)]
        public Guid? GlyphId { get; set; }

        /// <summary>
        /// Searched on each access in Scenario.ActiveScenario, not in the run's own scenario. It
        /// returns null when there is no active scenario or no glyph has this Id.
        /// </summary>
        [Browsable(false)]
        public Glyph Glyph
        {
            get
            {
                if (Scenario.ActiveScenario != null)
                {
                    foreach (var glyph in Scenario.ActiveScenario.Glyphs)
                    {
                        if (glyph.Id == GlyphId)
                        {
                            return glyph;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// [hr]
        /// </summary>
        [DataMember]
        [DisplayName("DT [hr]")]
        public virtual float DT { get; set; }
        
        [Browsable(false)]
        public virtual float[] OutFlow
        {
            get
            {
                // Each get reads the values through the writer again, and GetOutflowData reads
                // OutFlow for every index it visits.
                return Run != null ? Run.ArrayWriter.ReadOutFlow(this.Id) :new float[0];
            }
            set
            {
                Run.ArrayWriter.WriteoutFlow(Id, value); // on write, no array returned
              
            }
        }

        /// <summary>
        /// Flow value scaling factor.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public double OutflowFactor { get; set; }

        [DataMember]
        [Browsable(false)]
        public DateTime? StartDate { get; set; }

        [DataMember]
        [Browsable(false)]
        public FlowType FlowType { get; set; }

        protected SimulationSummary(Interfaces.IRunSimulationSummary run)
        {
            Id = Guid.NewGuid();
            Run = run;
        }

        /// <summary>
        /// Lazy, so nothing is read until enumeration. With DT 0.5 and no StartDate, i = 4 gives x
        /// = 2.0 hours. With StartDate set, x is the OADate of StartDate plus 2 hours. y is
        /// OutFlow[i] times OutflowFactor, which this class never sets.
        /// </summary>
        public static IEnumerable<OutflowData> GetOutflowData(SimulationSummary simulationSummary)
        {
            for (var i = 0; i < simulationSummary.OutFlow.Length; i++)
            {
                double x;
                if (!simulationSummary.StartDate.HasValue)
                {
                    x = (double)simulationSummary.DT * i;
                }
                else
                {
                    var date = simulationSummary.StartDate.Value;
                    date = date.AddHours(simulationSummary.DT * i);
                    x = new ZedGraph.XDate(date.ToOADate());
                }
                
                yield return new OutflowData(x, simulationSummary.OutFlow[i] * simulationSummary.OutflowFactor);
            }
        }
    }
}

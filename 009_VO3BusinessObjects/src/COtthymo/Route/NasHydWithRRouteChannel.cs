/*
 * Finds the nearest NasHyd or StandHyd upstream of a glyph by walking parent links level by level,
 * and builds the flat float parameter array for a route channel. GenerateParameters uses that
 * search to replace the hydrograph number in slot 1 with the found glyph's run sequence, and puts
 * the first parent's run sequence in slot 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using VALRENO.Common.Metadata;
using System.Windows.Controls.WpfPropertyGrid;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.COtthymo.Route
{
    public static class GlyphExtension
    {
        /// <summary>
        /// Breadth-first over ParentGlyphs: queueGlyphs holds the current level and newQueue
        /// collects the next, swapped in once the current level is drained. The start glyph is
        /// tested first, so a NasHyd or StandHyd returns itself; null comes back when a level
        /// empties with nothing found.
        /// </summary>
        public static Glyph NearestUpstreamGenerateHyd(this Glyph glyph)
        {
            var queueGlyphs = new System.Collections.Queue();
            var newQueue = new System.Collections.Queue();
            queueGlyphs.Enqueue(glyph);
            while (true)
            {
                object q = queueGlyphs.Dequeue();
                if (q is BusinessObjects.COtthymo.HydroGraph.NasHyd || q is BusinessObjects.COtthymo.HydroGraph.StandHyd)
                {
                    return q as Glyph;
                }
                foreach (Glyph ancestor in (q as Glyph).ParentGlyphs)
                {
                    newQueue.Enqueue(ancestor);
                }
                if (queueGlyphs.Count <= 0)
                {
                    foreach (var o in newQueue)
                    {
                        queueGlyphs.Enqueue(o);
                    }
                    newQueue.Clear();
                    if (queueGlyphs.Count <= 0)
                        break;
                }
            }
            return null;
        }
    }

    [DataContract]
    public class RouteChannel : BusinessObjects.Otthymo.Route.RouteChannel
    {
        protected override bool CheckTimeStep
        {
            get { return false; }
        }

        [Category("Soil")]
        [DisplayName("K")]
        [Description("Effective Hydraulic Conductivity (mm/day)")]
        [NumberRange(0, 10000, 0)]
        [PropertyOrder(28)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal EffectiveK
        {
            get
            {
                return _effective_k;
            }
            set
            {
                // SetModified receives the old value before the field is overwritten, and
                // listeners are notified only after the new value is stored.
                SetModified(this, "EffectiveK", _effective_k, value);
                _effective_k = value;
                OnPropertyChanged("EffectiveK");
            }
        }

        [Browsable(false)]
        public override decimal Vsn
        {
            get { return base.Vsn; }
            set { base.Vsn = value; }
        }

        [Browsable(false)]
        public override decimal FpLgth
        {
            get { return base.FpLgth; }
            set { base.FpLgth = value; }
        }

        /// <summary>
        /// Layout: [0]=1, [1]=NHYD, [2]=2, [3]=DT, [4..7]=ChLgth, ChSlope, FpSlope, Vsn,
        /// [8]=segment count capped at 6, then that many rough/distance pairs with no padding, then
        /// exactly 20 distance/elevation pairs, then InflowType. With 3 segments the array has 9 +
        /// 6 + 40 + 1 = 56 entries.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();
            parameters.Add(1f);
            parameters.Add(Convert.ToInt32(NHYD));
            parameters.Add(2f);
            parameters.Add((float)DT);
            parameters.Add((float)ChLgth);
            parameters.Add((float)ChSlope);
            parameters.Add((float)FpSlope);
            parameters.Add((float)Vsn);
            parameters.Add(Math.Min(6, RoughnessSegmentTable.Count));
            for (int i = 0; i < Math.Min(6, RoughnessSegmentTable.Count); i++)
            {
                BusinessObjects.Schema.RoughnessSegment rs = RoughnessSegmentTable[i];
                parameters.Add(Convert.ToSingle(rs.Rough));
                parameters.Add(Convert.ToSingle(rs.SegmentDistance));
            }
            // Rows past the twentieth are dropped and the next loop pads with zero pairs, so this
            // block is always 40 values whatever the table size.
            for (int i = 0; i < Math.Min(20, DistanceElevationTable.Count); i++)
            {
                BusinessObjects.Schema.DistanceElevation distanceElevation = DistanceElevationTable[i];
                parameters.Add(Convert.ToSingle(distanceElevation.Distance));
                parameters.Add(Convert.ToSingle(distanceElevation.Elevation));
            }
            for (int i = Math.Min(20, DistanceElevationTable.Count); i < 20; i++)
            {
                parameters.Add(0f);
                parameters.Add(0f);
            }
            parameters.Add((float)InflowType);

            // Slots 1 to 3 are overwritten after the list is built: slot 1 only when an upstream
            // generator is found, slot 2 only when a parent exists, slot 3 always, so the DT value
            // written above never reaches the result.
            Glyph hydGlyph = this.NearestUpstreamGenerateHyd();
            if (hydGlyph != null)
            {
                parameters[1] = (float)hydGlyph.RunSequence;
            }
            if (ParentGlyphs.Count > 0)
            {
                parameters[2] = (float)ParentGlyphs[0].RunSequence;
            }
            parameters[3] = (float)EffectiveK;
            return parameters.ToArray();
        }

        /// <summary>
        /// Serialized through the private field; new instances start at 0.1.
        /// </summary>
        [DataMember]
        private decimal _effective_k = 0.1M;

        public override Array ResultTypes
        {
            get { return Enum.GetValues(typeof(ContinuousOtthymoRouteChannelResultType)); }
        }
    }
}

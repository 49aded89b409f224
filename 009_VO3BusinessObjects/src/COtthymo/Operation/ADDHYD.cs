/*
 * Builds the float parameter block for this AddHyd operation from its parent glyphs. It also lists
 * the values of ContinuousOtthymoAddHydResultType as the result types the operation offers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using VALRENO;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.COtthymo.Operation
{
    [DataContract]
    public class AddHyd : VO3.BusinessObjects.Otthymo.Operation.AddHyd
    {
        public override float[] GenerateParameters()
        {
            var parameters = new List<float>();
            // Parents are sorted by NHYD and repeats are dropped, so the count and both loops
            // below walk the same list in the same order.
            var parents = new List<Glyph>(ParentGlyphs.OrderBy(item => item.NHYD).Distinct());
            // The layout is [n, n run sequences, own NHYD, n inflow types], 2n+2 values in all.
            // With parents NHYD 1 (run 4) and NHYD 3 (run 7) and own NHYD 5, the result is [2, 4,
            // 7, 5, type of 1, type of 3].
            parameters.Add(parents.Count);
            foreach (var parentglyph in parents)
            {
                parameters.Add(parentglyph.RunSequence);
            }
            // NHYD passes through Convert.ToInt32 before it is widened to float, so it must
            // convert to an integer.
            parameters.Add(System.Convert.ToInt32(this.NHYD));
            foreach (var parentglyph in parents)
            {
                parameters.Add((int)GetInflowType(parentglyph));
            }
            return parameters.ToArray();
        }

        #region implemented abstract member
        public override System.Array ResultTypes
        {
            get {
                return System.Enum.GetValues(typeof(ContinuousOtthymoAddHydResultType));
            }
        }
        #endregion

    }
}

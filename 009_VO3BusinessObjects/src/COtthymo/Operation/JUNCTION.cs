/*
 * Supplies a junction's three-value parameter block and reports the same result-type list as the
 * continuous AddHyd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Operation
{
    [DataContract]
    public class Junction:VO3.BusinessObjects.Otthymo.Operation.Junction
    {
        #region implemented abstract member

        public override Array ResultTypes
        {
            get { return Enum.GetValues(typeof(ContinuousOtthymoAddHydResultType)); }
        }
        #endregion
        public override float[] GenerateParameters()
        {
            // Yields [first parent's run sequence, own NHYD, inflow type]. It reads
            // ParentGlyphs[0], so at least one parent must be linked.
            return new List<float>()
            {
                (float) ParentGlyphs[0].RunSequence, (float) Convert.ToInt32(this.NHYD), (float) this.InflowType
            }.ToArray();
        }
    }
}

using System;

using VO3.BusinessObjects;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class SimpleIDFABC : IIDFABC
    {
        public SimpleIDFABC(IIDFABC abc)
        {
            IIDFABC tmp = abc;
            // A two-parameter curve is converted to its three-parameter form first so A, B and C
            // are always filled from the same shape.
            if (tmp is IDFCurveAB)
            {
                tmp = (tmp as IDFCurveAB).toIDFCurveABC();
            }
            A = tmp.A;
            B = tmp.B;
            C = tmp.C;
        }

        #region IIDFABC Members

        public double A
        {
            get;
            set;
        }

        public double B
        {
            get;
            set;
        }

        public double C
        {
            get;
            set;
        }

        #endregion
    }
}

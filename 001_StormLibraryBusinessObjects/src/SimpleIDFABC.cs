/*
 * Stores the A, B and C coefficients of an IDF curve as plain values, copied once from any IIDFABC
 * given to the constructor.
 */
using System;

using VO3.BusinessObjects;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class SimpleIDFABC : IIDFABC
    {
        public SimpleIDFABC(IIDFABC abc)
        {
            IIDFABC curve = abc;
            // An AB curve is first converted to ABC form, and its coefficients are read from the
            // converted curve.
            if (curve is IDFCurveAB)
            {
                curve = (curve as IDFCurveAB).toIDFCurveABC();
            }
            A = curve.A;
            B = curve.B;
            C = curve.C;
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

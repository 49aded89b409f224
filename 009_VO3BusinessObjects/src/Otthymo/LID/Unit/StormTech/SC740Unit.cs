/*
 * Fixed data for the SC740 chamber: a table keyed 1 to 30 with rising values, an area, and a
 * height of 30. Area and Height equal those of DC780Unit, so only the table tells the two types
 * apart.
 */
using System.Collections.Generic;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.StormTech
{
     //From the Otthymo Manual,SC740 Unit
    public class SC740Unit : StormTechUnit
    {
        public override Dictionary<int, double> MetricDetails
        {
            get
            {

                // Each read builds a new dictionary. The keys end at 30, the same number Height
                // returns, and the last value, 2.2073, is a little below DC780's 2.2427.
                return new Dictionary<int, double>
                {
                  {1,0.0549950462962962},  {2,0.162919444444444},  {3,0.281942712962963},  {4,0.603963888888888},  {5,0.801712962962963},  {6,0.950671296296296},  {7,1.07451388888889},
                  {8,1.18049074074074},  {9,1.26565972222222},  {10,1.35501157407407},  {11,1.45409953703704},  {12,1.52472685185185},  {13,1.58232638888889},  {14,1.64228009259259},
                  {15,1.69951388888889},  {16,1.75292824074074},  {17,1.8028125},  {18,1.85499960185185},  {19,1.89309027777778},  {20,1.93400462962963},  {21,1.97499907407407},
                  {22,2.00992083333333},  {23,2.0449912037037},  {24,2.07496203703704},  {25,2.10491296296296},  {26,2.1317962962963},  {27,2.15385416666667},  {28,2.17706018518519},
                  {29,2.19835648148148},  {30,2.20732638888889}
                 };
            }
        }

        public override double Area
        {
            get { return 3.13999; }
        }


        public override decimal Height
        {
            get { return (30); }
        }
    }
}

/*
 * Fixed data for the SC160 chamber: a 12-entry table keyed 1 to 12 whose values rise, an area, and
 * a height of 12. StormTechUnit's type lookups read these values.
 */
using System.Collections.Generic;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.StormTech
{
    //From the Otthymo Manual,SC160 Unit
    public class SC160Unit : StormTechUnit
    {
        public override Dictionary<int, double> MetricDetails
        {
            get
            {

                return new Dictionary<int, double>
                {
                  {1,0.0512183268865742},  {2,0.134424401921296},  {3,0.290585633501157},  {4,0.44192637113426},  {5,0.539160793333333},  {6,0.616337571116898},  {7,0.680746684137731},
                  {8,0.735879103055555},  {9,0.783401547366898},  {10,0.824907425810185},  {11,0.860351668489583},  {12,0.894654941892361}

                };
            }
        }

        public override double Area
        {
            get { return 1.37795; }
        }


        public override decimal Height
        {
            // Only the getter is overridden, so the setter inherited from StormTechUnit writes a
            // field this getter never reads. Assigning Height therefore leaves it at 12.
            get { return (12); }
        }
    }
}

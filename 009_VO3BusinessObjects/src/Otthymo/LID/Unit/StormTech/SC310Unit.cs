/*
 * Fixed data for the SC310 chamber: a table keyed 1 to 16 whose values rise with each key, an
 * area, and a height of 16 that matches the last key.
 */
using System.Collections.Generic;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.StormTech
{
   //From the Otthymo Manual,SC310 Unit
    public class SC310Unit : StormTechUnit
    {
        public override Dictionary<int, double> MetricDetails
        {
            get
            {

                // The table is built anew on each read, so each caller gets its own 16-entry copy,
                // and changes to one copy never reach another.
                return new Dictionary<int, double>
                {
                  {1,0.0588016732124175},  {2,0.154712938970477},  {3,0.265862443213461},  {4,0.544792189154235},  {5,0.704042948306533},  {6,0.824530551600074},  {7,0.924556767782432},
                  {8,1.01499685558086},  {9,1.09455321654398},  {10,1.15428162578359},  {11,1.21493942376369},  {12,1.27488119974376},  {13,1.32456516446416},  {14,1.36498506000686},
                  {15,1.40499722784653},  {16,1.43461756620923}

                };
            }
        }

        public override double Area
        {
            get { return 2.20472; }
        }


        public override decimal Height
        {
            get { return (16); }
        }
    }
}

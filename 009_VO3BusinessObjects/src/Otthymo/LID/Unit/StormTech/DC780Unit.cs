/*
 * Fixed data for the DC780 chamber: a table of 30 values keyed 1 to 30 that rise with each key,
 * plus an area and a height. StormTechUnit's type lookups read these through a fresh instance.
 */
using System.Collections.Generic;

namespace VO3.BusinessObjects.Otthymo.LID.Unit.StormTech
{
    //From the Otthymo Manual,DC780 Unit
    public class DC780Unit : StormTechUnit
    {
        public override Dictionary<int, double> MetricDetails
        {
            get
            {

                // A new dictionary is built on every read, so any edits a caller makes to it are
                // lost. The keys 1 to 30 match the Height of 30.
                return new Dictionary<int, double>
                {
                  {1,0.0578883799999943},  {2,0.166702140000005},  {3,0.286614229999998},  {4,0.611048459999999},  {5,0.810392110000002},  {6,0.959052309999997},  {7,1.08298683},
                  {8,1.18767724},  {9,1.27396654},  {10,1.36406468000001},  {11,1.45440434},  {12,1.527047},  {13,1.59104839},  {14,1.65150138},
                  {15,1.70887331},  {16,1.76260825},  {17,1.81301993},  {18,1.8602302},  {19,1.90457161},  {20,1.94615166},  {21,1.98523442},
                  {22,2.02190813},  {23,2.05628439},  {24,2.08847324},  {25,2.11854232},  {26,2.14660115},  {27,2.17268436},  {28,2.19685998},
                  {29,2.21919535},  {30,2.24266287}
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

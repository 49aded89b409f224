/*
 * A Qualhymo simulation summary that can be serialised as a data contract and passes its run
 * straight to the SimulationSummary constructor.
 */
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using ThirdParty.Logger;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.Qualhymo
{
    [DataContract]  
    public class SimulationSummaryQualhymo : SimulationSummary
    {
        public SimulationSummaryQualhymo(IRunSimulationSummary run)
            : base(run)
        {
        }

    }
}

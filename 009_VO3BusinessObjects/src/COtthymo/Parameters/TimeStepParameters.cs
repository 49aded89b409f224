/*
 * Holds the simulation time step in minutes and the minimum dry gap between storm events in hours.
 * GenerateParameters flattens both into a float array through ProcessProperty.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using VALRENO;
using VALRENO.Common;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Schema;
using Microsoft.Win32;
using System.IO;
using Path = Pri.LongPath.Path;
using File = Pri.LongPath.File;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
    /// <summary>
    /// command CSTEP1, CSTEP2, CSTEP3
    /// </summary>
    [DataContract]
    public class TimeStepParameters : EngineParameters
    {
        /// <summary>
        /// Both fields default to whole numbers, 5 minutes and 4 hours, and are serialized as ints.
        /// </summary>
        [DataMember]
        private int _simulationTimeStep = 5;
        [DataMember]
        private int _interEventTime = 4;

        [DisplayName("The simulation time step (min)")]
        [Description("The simulation time step. It depends on the size of the smallest sub-catchment and should be smaller than the time to peak.")]
        public int SimulationTimeStep
        {
            get { return _simulationTimeStep; }
            set
            {
                SetModified(this, "SimulationTimeStep", _simulationTimeStep, value);
                _simulationTimeStep = value; OnPropertyChanged("SimulationTimeStep");
            }
        }

        [DisplayName("Inter-Event Time [hr]")]
        [Description("The minimum length of dry period to separate storm events in hours.")]
        public int InterEventTime
        {
            get { return _interEventTime; }
            set
            {
                // An unchanged value returns early, so no modification is recorded and no
                // notification is raised. The SimulationTimeStep setter has no such check and
                // records every assignment.
                if(_interEventTime==value)
                {
                    return;
                }
                SetModified(this, "InterEventTime", _interEventTime, value);
                _interEventTime = value; OnPropertyChanged("InterEventTime");
            }
        }

        public override float[] GenerateParameters()
        {
            // Clearing the inherited Parameters and Builder keeps values from an earlier call out
            // of the result. The time step is passed first, then the inter-event time.
            Parameters.Clear();
            Builder.Clear();
           
            ProcessProperty("SimulateTimeStep", SimulationTimeStep);
            ProcessProperty("InterEventTime", InterEventTime);
            return Parameters.ToArray();
        }

    }
}

using System;
using System.Collections.Generic;
using VO3.BusinessObjects;

using System.Collections.ObjectModel;
using VO3.BusinessObjects.Data;
using VALRENO.Common;

namespace VO3.BusinessObjects.Interfaces
{
    /// <summary>
    /// A Common Interface for Run which support processing simulation summary.
    /// </summary>
    public interface IRunSimulationSummary : IRun
    {  
        /// <summary>
        /// Returns the summaries under the given parent id as a list.
        /// </summary>
        List<SimulationSummary> GetSimulationSummary(Guid parentID);      
        /// <summary>
        /// Returns the single summary for a glyph and its child.
        /// </summary>
        SimulationSummary GetSimulationSummary(Glyph glyph, Glyph childGlyph);      
        
        /// <summary>
        /// Holds all the Hydrologic interaction information for an Run
        /// Each Element in the Collection represents a tab in the Summary Tab Control
        /// </summary>
        ObservableCollection<SimulationSummary> SimulationSummary { get; }
      
        /// <summary>
        /// Text summaries kept apart from the tabbed summaries.
        /// </summary>
        ObservableCollection<SimulationTextSummary> SimulationTextSummary { get; }

        RainGroup RainGroup
        {
            get;
            set;
        }

        WaterQuality WaterQuality
        {
            get;
            set;
        }

        /// <summary>
        /// Writer for float result arrays. It is read-only on the contract.
        /// </summary>
        ArrayWriter<float> ArrayWriter { get; }

        /// <summary>
        /// Saves the results held by the run, including the summaries above.
        /// </summary>
        void SaveSimulationResults();
    }
}

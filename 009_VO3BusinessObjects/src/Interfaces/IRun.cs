using System;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects.Interfaces
{
    /// <summary>
    /// A simulation run of a scenario. Name and TempFolderPath have no setters in this contract.
    /// </summary>
    public interface IRun
    {
        Guid Id { get; set; }

        /// <summary>
        /// a short name of the Run. It will also be used as the name of the folder.
        /// </summary>
        string Name { get; }
        
        Scenario Scenario { get; set; }

        /// <summary>
        /// the temporary folder which contains input files along with results.
        /// </summary>
        string TempFolderPath { get; }        

        bool IsSelected { get; set; }

        bool HasData();

        /// <summary>
        /// Two overloads: look up a storm by position, or through an element's gauge.
        /// </summary>
        Storm GetStorm(int index);

        Storm GetStorm(IRainGauge iRaingague);

        void ClearSimulationResults();

        /// <summary>
        /// Returns true when data was found. x and y come back as out arrays. dateTimeOffset shifts
        /// the time axis; childIndex picks a sub-element.
        /// </summary>
        bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y);
    }
}

/*
 * Simulation run that keeps its per-glyph results in two observable collections. They are loaded
 * lazily from compressed .sim and .simText files named after the run Id in TempFolderPath and
 * written back by SaveSimulationResults. GetDataResult turns either a stored outflow series or the
 * run's storm rainfall into x and y arrays of OLE Automation dates and values. The ArrayWriter is
 * created on first use with a size that depends on the scenario type. ClearSimulationResults
 * empties the collections and the writer before the base clear runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using VALRENO;
using VALRENO.Common;
using Excel;
using ThirdParty;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Qualhymo;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.SWMM;
using VO3.MetaDrawHelper;

namespace VO3.BusinessObjects.Data
{
    public class RunGroupOtthymo : RunGroup, IRunSimulationSummary
    {
        #region Private Members

        /// <summary>
        /// Both collections stay null until first read; either getter then calls
        /// LoadSimulationResults, which fills both.
        /// </summary>
        private MTObservableCollection<SimulationSummary> _simulationSummary;
        private ArrayWriter<float> _arrayWriter;
        private MTObservableCollection<SimulationTextSummary> _simulationTextSummary;
        #endregion

        #region Public Members

        /// <summary>
        /// Gets the simulation summary.
        /// </summary>
        [NotMapped]
        public ObservableCollection<SimulationSummary> SimulationSummary
        {
            get
            {
                if (_simulationSummary == null)
                    LoadSimulationResults();
                return _simulationSummary;
            }
        }

        [NotMapped]
        public ObservableCollection<SimulationTextSummary> SimulationTextSummary
        {
            get
            {
                if (_simulationTextSummary == null)
                    LoadSimulationResults();
                return _simulationTextSummary;
            }
        }

        /// <summary>
        /// Gets the array writer.
        /// </summary>
        /// <value>
        /// The array writer.
        /// </value>
        [NotMapped]
        public ArrayWriter<float> ArrayWriter
        {
            get
            {
                if (_arrayWriter == null)
                {
                    if (Scenario is ScenarioQualhymo)
                    {
                        // The third argument is 5 * 1024 * 1024 = 5,242,880 for ScenarioQualhymo
                        // runs and 1,048,576 otherwise; the writer is built once per instance from
                        // TempFolderPath and the run Id.
                        _arrayWriter = new ArrayWriter<float>(TempFolderPath, Id.ToString(), (1024 * 5) * 1024);
                    }
                    else
                    {

                        _arrayWriter = new ArrayWriter<float>(TempFolderPath, Id.ToString(), 1024 * 1024);
                    }
                }
                return _arrayWriter;
            }
        }

        #endregion

        #region IRunSimulationSummary Members

        public override bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
        {
            bool retVal = false;
            x = null;
            y = null;
            int i = 0;
            try
            {
                // Any field other than subcatchment rainfall reads the stored outflow series for
                // the glyph.
                if (SubcatchmentFields.Rainfall.Equals(enumValue) == false)
                {

                    var items = SimulationSummary.Where(item => item.GlyphId == (Guid?)glyph.Id).ToList();
                    // childIndex picks among the glyph's summaries, and an index at or past the
                    // end falls back to the first. With no summaries, false is returned and x and
                    // y stay null.
                    var simulationSummary = childIndex < items.Count ? items[childIndex] : items.FirstOrDefault();

                    if (simulationSummary != null)
                    {
                        var outflowData = VO3.BusinessObjects.SimulationSummary.GetOutflowData(simulationSummary).ToList();
                        x = new double[outflowData.Count];
                        y = new double[outflowData.Count];

                        foreach (OutflowData data in outflowData)
                        {
                            // DT is in hours from dateTimeOffset, so DT 1.5 plots at
                            // dateTimeOffset plus 90 minutes, expressed as an OLE Automation date.
                            x[i] = dateTimeOffset.AddHours(data.DT).ToOADate();
                            y[i] = data.Outflow;
                            i++;
                        }
                        retVal = true;
                    }
                }
                else //if Subcatchment Rainfall
                {
                    if (this.RainGroup != null)
                    {
                        var storm = this.GetStorm(glyph as IRainGauge);
                        if (storm != null)
                        {
                            var data = storm.GetDataValuesList();
                            x = new double[data.Count];
                            y = new double[data.Count];
                            // Storm timestamps are taken as elapsed time since DateTime.MinValue,
                            // so a value two hours after it plots two hours after dateTimeOffset.
                            DateTime startTime = new DateTime(1, 1, 1);
                            foreach (var item in data)
                            {
                                x[i] = dateTimeOffset.Add((item.DateTime - startTime)).ToOADate();
                                y[i] = item.Value;
                                i++;
                            }
                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            { Logger.Log.Debug(ex); }
            // If an exception hits mid-loop, x and y may already be allocated and partly filled
            // while false is returned.
            return retVal;
        }

        public override bool HasData()
        {
            try
            {
                // Needs both the .sim file and at least one summary, and reading SimulationSummary
                // may trigger the load; after ClearSimulationResults the emptied collection alone
                // makes this false.
                return System.IO.File.Exists(this.TempFolderPath + Id + ".sim") && SimulationSummary.Count > 0;

            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Gets the simulation summary.
        /// </summary>
        /// <param name="glyph">The glyph.</param>
        /// <param name="childGlyph">The child glyph.</param>
        /// <returns></returns>
        public SimulationSummary GetSimulationSummary(Glyph glyph, Glyph childGlyph)
        {
            // Looks first for a match on both glyph and child, and with no childGlyph any child
            // matches. Failing that, it falls back to the glyph's summary with no child, or
            // returns null.
            var simulations = SimulationSummary.FirstOrDefault(item => item.GlyphId == (Guid?)glyph.Id && (childGlyph != null ? item.ChildGlyphId == (Guid?)childGlyph.Id : true));

            if (simulations == null)
            {
                simulations = SimulationSummary.FirstOrDefault(item => item.GlyphId == (Guid?)glyph.Id && item.ChildGlyphId == null);
            }
           

            return simulations;
        }

        /// <summary>
        /// Gets the simulation summary.
        /// </summary>
        /// <returns></returns>
        public List<SimulationSummary> GetSimulationSummary(Guid parentID)
        {
            var simulations = SimulationSummary.Where(item => item.GlyphId == (Guid?)parentID).ToList();

            return simulations;
        }

        /// <summary>
        /// Adds the simulation summary.
        /// </summary>
        /// <param name="simulationSummary">The simulation summary.</param>
        public void AddSimulationSummary(SimulationSummary simulationSummary)
        {
            // Goes through the getter, so existing results are loaded from disk before the new one
            // is added.
            this.SimulationSummary.Add(simulationSummary);
        }

        /// <summary>
        /// Loads the simulation results.
        /// </summary>
        private void LoadSimulationResults()
        {
            try
            {
                // The collections are created before any file access, so missing files or a failed
                // read leave them empty rather than null.
                _simulationSummary = new MTObservableCollection<SimulationSummary>();
                _simulationTextSummary = new MTObservableCollection<SimulationTextSummary>();
                object simulationSummary;
                // Paths are built by plain concatenation, so TempFolderPath must end with a
                // directory separator.
                string filepath = this.TempFolderPath + this.Id.ToString();
                if (File.Exists(filepath + ".sim"))
                {
                    simulationSummary = Functions.OpenCompressedObject<MTObservableCollection<SimulationSummary>>(filepath + ".sim");
                    if (simulationSummary != null)
                        _simulationSummary = (MTObservableCollection<SimulationSummary>)simulationSummary;
                }
                if (File.Exists(filepath + ".simText"))
                {
                    simulationSummary = Functions.OpenCompressedObject<MTObservableCollection<SimulationTextSummary>>(filepath + ".simText");
                    if (simulationSummary != null)
                        _simulationTextSummary = (MTObservableCollection<SimulationTextSummary>)simulationSummary;

                }
                // Each summary gets Run set to this run after loading; text summaries get no such
                // link.
                foreach (var item in _simulationSummary)
                {
                    item.Run = this;
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex.ToString());
            }
        }

        /// <summary>
        /// Saves the simulation results.
        /// </summary>
        public void SaveSimulationResults()
        {
            try
            {
                // Both getters load existing results first if needed; write errors are logged, not
                // thrown.
                Functions.SaveCompressedObject<ObservableCollection<SimulationSummary>>(this.TempFolderPath + this.Id + ".sim", this.SimulationSummary);
                Functions.SaveCompressedObject<ObservableCollection<SimulationTextSummary>>(this.TempFolderPath + this.Id + ".simText", this.SimulationTextSummary);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex.ToString());
            }
        }

        /// <summary>
        /// Clears the simulation summary.
        /// </summary>
        public override void ClearSimulationResults()
        {
            this.SimulationSummary.Clear();
            this.SimulationTextSummary.Clear();
            // The results and the writer are cleared before the base clear runs; the ArrayWriter
            // getter creates a writer first if none exists yet.
            this.ArrayWriter.Clear();

            base.ClearSimulationResults();
        }

        #endregion
    }
}

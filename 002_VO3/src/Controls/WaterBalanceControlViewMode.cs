/*
 * Answers, for one glyph in a continuous run, whether it is a catchment or an LID element, and
 * supplies that glyph's water balance rows for the chosen summary type. IsCatchment and IsLID
 * classify the glyph by its type and, for junctions and AddHyd, by what lies upstream, using
 * GetAllUpstreamCatchments for AddHyd. WaterBalanceList asks the run for fresh rows on every read,
 * and SelectedWaterBalance notifies the view when the selection changes.
 */
namespace VO3.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using ThirdParty.Logger;
    using VO3;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.COtthymo;
    using VO3.BusinessObjects.COtthymo.Utility;

    public class WaterBalanceControlViewMode : VALRENO.Common.ViewModelBase
    {
        #region Field

        /// <summary>
        /// Set from the constructor's run with an as-cast, so WaterBalanceList requires the run
        /// passed in to be a RunGroupContinuousOtthymo.
        /// </summary>
        private VO3.BusinessObjects.Data.RunGroupContinuousOtthymo _run;
        private VO3.BusinessObjects.Glyph _glyph;
        private VO3.BusinessObjects.COtthymo.WaterBalance _selectedWaterBalance;
        private VO3.BusinessObjects.COtthymo.WaterBalanceSummaryType _summaryType;

        #endregion

        public WaterBalanceControlViewMode(VO3.BusinessObjects.Interfaces.IRun run, VO3.BusinessObjects.Glyph glyph, VO3.BusinessObjects.COtthymo.WaterBalanceSummaryType summaryType)
        {
            _run = (run as VO3.BusinessObjects.Data.RunGroupContinuousOtthymo);
            _glyph = glyph;
            _summaryType = summaryType;
        }

        public bool IsCatchment
        {
            get
            {
                // A null glyph makes the property false without any type checks.
                if (_glyph != null)
                {
                    // A Junction counts only when it has parents and its first parent is a
                    // catchment. An AddHyd counts when any catchment
                    // lies upstream of it.
                    if (((_glyph is VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd) || (_glyph is VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd)
                        || ((_glyph is VO3.BusinessObjects.COtthymo.Operation.Junction) && (_glyph.ParentGlyphs.Count() > 0) && ((_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd) || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd))))
                        || ((_glyph is VO3.BusinessObjects.COtthymo.Operation.AddHyd) && GetAllUpstreamCatchments(_glyph).Count() > 0))
                        return true;
                }
                return false;
            }
        }

        public bool IsLID
        {
            get
            {
                // An LID is one of seven LID glyph types, or a junction whose first parent is one
                // of them (IsLIDOperation); the null check comes first so IsLIDOperation is never
                // reached with no glyph.
                return _glyph != null && ((_glyph is VO3.BusinessObjects.COtthymo.LID.SoakawayPit) 
                    || (_glyph is VO3.BusinessObjects.COtthymo.LID.Chamber) || (_glyph is VO3.BusinessObjects.COtthymo.LID.Pavement) || (_glyph is VO3.BusinessObjects.COtthymo.LID.Bioretention) || (_glyph is VO3.BusinessObjects.COtthymo.LID.EnhancedSwale)
                    || (_glyph is VO3.BusinessObjects.COtthymo.LID.GreenRoof) || (_glyph is VO3.BusinessObjects.COtthymo.LID.RainGarden) || IsLIDOperation);
            }       
        }

        /// <summary>
        /// Walks parents depth-first and returns, in visit order, each parent found upstream that
        /// is a NasHyd or StandHyd; the list passed in is both the result and the record of
        /// catchments already seen. Example: C (NasHyd) feeds J, J feeds A; for A the walk visits
        /// J, adds nothing, then visits C and adds it, giving [C].
        /// </summary>
        public List<Glyph> GetAllUpstreamCatchments(Glyph _glyph, List<Glyph> processedGlyphs = null)
        {
            if (processedGlyphs == null)
                processedGlyphs = new List<Glyph>();

            foreach (var pG in _glyph.ParentGlyphs)
            {
                // Only catchments are ever added, so this skips a parent already collected along
                // with its upstream, while a non-catchment reached twice is walked again.
                if (processedGlyphs.IndexOf(pG) == -1)
                {
                    if (pG is VO3.BusinessObjects.Otthymo.HydroGraph.NasHyd || pG is VO3.BusinessObjects.Otthymo.HydroGraph.StandHyd)
                    {
                        processedGlyphs.Add(pG);
                    }
                    GetAllUpstreamCatchments(pG, processedGlyphs);
                }
            }
            return processedGlyphs;
        }

        public bool IsLIDOperation
        {
            get
            {
                // True only for a junction with at least one parent whose first parent is one of
                // the seven LID types; other parents are not looked at.
                return (_glyph.ParentGlyphs.Count() > 0) && ((_glyph is VO3.BusinessObjects.COtthymo.Operation.Junction) && ((_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.SoakawayPit) || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.Chamber)
                    || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.Pavement) || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.Bioretention) || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.EnhancedSwale)
                    || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.GreenRoof) || (_glyph.ParentGlyphs[0] is VO3.BusinessObjects.COtthymo.LID.RainGarden)));
            }        
        }

        public IEnumerable<WaterBalance> WaterBalanceList
        {
            get
            {
                // Not cached: every read calls the run again.
                return _run.GetWaterBalanceFromSumulationSummary(_glyph, _summaryType);

            }
        }

        public WaterBalance SelectedWaterBalance
        {
            get
            {
                return _selectedWaterBalance;
            }
            set
            {
                _selectedWaterBalance = value;
                OnPropertyChanged("SelectedWaterBalance");
            }
        }

        public string TimeColumnName
        {
            get
            {
                // The column header is the summary type's enum name.
                return _summaryType.ToString();
            }
        }
    }
}

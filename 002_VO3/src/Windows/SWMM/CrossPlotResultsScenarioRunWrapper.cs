/*
 * Wraps one scenario run as a selectable, expandable node for a cross-plot results view, holding
 * wrappers for its scenario's glyphs sorted by their text. Selecting or clearing the node pushes
 * that state to every child glyph wrapper.
 */
using System.Collections.Generic;
using System.Linq;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Interfaces;

namespace VO3.Windows.SWMM
{
    public class CrossPlotResultsScenarioRunWrapper : ViewModelBase
    {
        private bool _isSelected;
        private bool _isExpanded;

        public dynamic CrossPlotResultsViewModel { get; set; }
        public List<CrossPlotResultsGlyphWrapper> Glyphs { get; set; }
        public IRun Run { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Returning on an unchanged value skips a redundant notification and the loop over
                // all glyphs.
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");

                foreach (var glyph in Glyphs)
                    glyph.IsSelected = value;
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public CrossPlotResultsScenarioRunWrapper(object crossPlotResultsViewModel, IRun run, bool selectedGlyphsOnly)
        {
            CrossPlotResultsViewModel = crossPlotResultsViewModel;
            Run = run;

            Glyphs = new List<CrossPlotResultsGlyphWrapper>();
            // The field is set directly, so no change notification fires here; filtered nodes
            // start expanded.
            _isExpanded = selectedGlyphsOnly;

            // When selectedGlyphsOnly is true, only glyphs already selected are wrapped; each
            // wrapper copies its glyph's selection.
            foreach (Glyph glyph in run.Scenario.Glyphs.OrderBy(item => item.ToString()))
                if (!selectedGlyphsOnly || glyph.IsSelected)
                    Glyphs.Add(new CrossPlotResultsGlyphWrapper(this, glyph) {IsSelected = glyph.IsSelected});
        }

        public override string ToString()
        {
            // Yields the scenario name, " - ", then the run's own text.
            return Run.Scenario.Name + " - " + Run;
        }
    }
}

/*
 * Scales hydrological parameters of a set of glyphs in a scenario by percentages, where 100 means
 * leave the value alone. UpdateSelectedGlyphs builds that set either from the scenario's current
 * selection or from the glyphs that FindParentGlyphs returns for each selected glyph. In the
 * second case, glyphs found the same way from the glyphs named in UpstreamLimit are removed.
 * UpdateRouteChannel then multiplies channel lengths and roughness of RouteChannel glyphs, and
 * values of StandHyd and NasHyd glyphs, by the matching percentage. Scenario must be set and
 * UpdateSelectedGlyphs run before UpdateRouteChannel, because the constructor's refresh finds no
 * scenario.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Schema;
using ThirdParty.Logger;

namespace VO3.Windows.Otthymo {
    public class CalibrationToolViewModel : ViewModelBase {
        #region CalibrationToolViewModel members.
        #region Class Property.
        private bool _onlySelected;

        /// <summary>
        /// Chooses between the plain selection and the FindParentGlyphs set; a changed value
        /// rebuilds SelectedGlyphs at once, an equal value does nothing.
        /// </summary>
        public bool OnlySelected {
            get { return _onlySelected; }
            set {
                if (_onlySelected == value) {
                    return;
                }
                _onlySelected = value;
                OnPropertyChanged("OnlySelected");
                UpdateSelectedGlyphs();
            }
        }

        public string _upstreamLimit;
        /// <summary>
        /// Ids whose FindParentGlyphs results are removed from the set when OnlySelected is false;
        /// an equal value skips the rebuild.
        /// </summary>
        public string UpstreamLimit {
            get { return _upstreamLimit; }
            set {
                if (_upstreamLimit == value) {
                    return;
                }
                _upstreamLimit = value;
                OnPropertyChanged("UpstreamLimit");
                UpdateSelectedGlyphs();
            }
        }


        private List<Glyph> _selectedGlyphs;
        /// <summary>
        /// Compared by reference, and UpdateSelectedGlyphs always builds a new list, so each
        /// rebuild raises the notice even when the contents match.
        /// </summary>
        public List<Glyph> SelectedGlyphs {
            get { return _selectedGlyphs; }
            set {
                if (_selectedGlyphs == value) {
                    return;
                }
                _selectedGlyphs = value;
                OnPropertyChanged("SelectedGlyphs");
            }
        }

        /// <summary>
        /// Percentages used by UpdateRouteChannel: 120 multiplies the target value by 1.2, and
        /// exactly 100 skips that value.
        /// </summary>
        public decimal LeftChannel { get; set; }
        public decimal CenterChannel { get; set; }
        public decimal RightChannel { get; set; }
        public decimal LengthChannel { get; set; }
        public decimal NashHydCn { get; set; }
        public decimal NashHydIa { get; set; }
        public decimal NashHydTp { get; set; }
        public decimal NashHydN { get; set; }

        public decimal StandHydCn { get; set; }
        public decimal StandHydXimp { get; set; }
        public decimal StandHydTimp { get; set; }
        public decimal StandHydLgp { get; set; }
        public decimal StandHydIa { get; set; }
        public decimal StandHydSlpp { get; set; }
        public decimal StandHydSlpi { get; set; }

        /// <summary>
        /// Setting this does not rebuild SelectedGlyphs.
        /// </summary>
        public Scenario Scenario { get; set; }
        #endregion

        #region Class Constructor.
        /// <summary>
        /// OnlySelected starts false, so this assignment runs the setter, but UpdateSelectedGlyphs
        /// returns at once because Scenario is still null, leaving SelectedGlyphs null.
        /// </summary>
        public CalibrationToolViewModel() {
            ResetValues();
            OnlySelected = true;
        }
        #endregion

        #region Class Method.
        /// <summary>
        /// Every percentage goes back to 100, so a following UpdateRouteChannel changes nothing.
        /// </summary>
        public void ResetValues() {
            LeftChannel = 100;
            CenterChannel = 100;
            RightChannel = 100;
            LengthChannel = 100;
            StandHydCn = 100;
            StandHydXimp = 100;
            StandHydTimp = 100;
            StandHydSlpp = 100;
            StandHydSlpi = 100;
            NashHydCn = 100;
            StandHydLgp = 100;
            StandHydIa = 100;
            NashHydIa = 100;
            NashHydTp = 100;
            NashHydN = 100;
        }

        public void UpdateSelectedGlyphs() {
            if (Scenario == null) { return; }

            if (OnlySelected) {
                SelectedGlyphs = Scenario.SelectedGlyphs.OfType<Glyph>().Distinct().ToList();
            }
            else {
                List<Glyph> glyphs = new List<Glyph>();
                List<Glyph> excGlyphs = new List<Glyph>();

                // Parent glyphs of every selected glyph are gathered; duplicates are removed when
                // the set is built below.
                foreach (Glyph item in Scenario.SelectedGlyphs.Distinct().ToList()) {
                    glyphs.AddRange(item.FindParentGlyphs<Glyph>());
                }

                if (!string.IsNullOrWhiteSpace(UpstreamLimit)) {
                    // For example "N1, n2;;X" yields N1, n2 and X: empty pieces from repeated
                    // separators are dropped, NHYD matching ignores case and outer spaces, and an
                    // id that matches no glyph is skipped.
                    foreach (string id in Regex.Split(UpstreamLimit, ",|;|\\s").Where(item => !string.IsNullOrWhiteSpace(item))) {
                        var curGlyph = Scenario.Glyphs.Where(item => item.NHYD.ToLower().Trim() == id.ToLower().Trim()).FirstOrDefault();
                        if (curGlyph != null)
                            excGlyphs.AddRange(curGlyph.FindParentGlyphs<Glyph>());
                    }
                }

                // A glyph reached from an UpstreamLimit glyph is removed even when a selected
                // glyph also reaches it.
                SelectedGlyphs = glyphs.Distinct().Except(excGlyphs.Distinct()).ToList();
            }
        }

        /// <summary>
        /// Applies each percentage that differs from 100 to SelectedGlyphs in place. On an
        /// exception the error is logged, changes already made stay, and false is returned; true
        /// means every step ran. If every percentage is 100, SelectedGlyphs is never read and true
        /// is returned.
        /// </summary>
        public bool UpdateRouteChannel() {
            Scenario scenario = Scenario.ActiveScenario;
            bool isSucceeded = false;

            try {
                // Changing length.
                if (LengthChannel != 100) {
                    foreach (RouteChannel routeChannel in SelectedGlyphs.OfType<RouteChannel>()) {
                        // Channel and floodplain lengths scale together, e.g. 80 turns a length of
                        // 500 into 400.
                        routeChannel.ChLgth = routeChannel.ChLgth * (LengthChannel / 100);
                        routeChannel.FpLgth = routeChannel.FpLgth * (LengthChannel / 100);
                    }
                }

                // Changing roughness.
                if (LeftChannel != 100 || RightChannel != 100 || CenterChannel != 100) {
                    foreach (RouteChannel routeChannel in SelectedGlyphs.OfType<RouteChannel>()) {
                        // Channels without roughness segments are skipped.
                        if (routeChannel.RoughnessSegmentTable.Count == 0) { continue; }

                        // Segments with negative Rough act as markers: indexLeft is the first
                        // marker and indexRight the last, as positions in RoughnessSegmentTable;
                        // with no marker the edges are the table ends, so every segment uses
                        // CenterChannel.
                        List<RoughnessSegment> roughnessSegments = routeChannel.RoughnessSegmentTable.OrderBy(item => item.SegmentDistance).ToList();

                        RoughnessSegment segmentLeft = roughnessSegments.Where(item => item.Rough < 0).FirstOrDefault();
                        int indexLeft = segmentLeft == null ? 0 : routeChannel.RoughnessSegmentTable.IndexOf(segmentLeft);

                        RoughnessSegment segmentRight = Enumerable.Reverse(roughnessSegments).Where(item => item.Rough < 0).FirstOrDefault();
                        int indexRight = segmentRight == null ? routeChannel.RoughnessSegmentTable.Count - 1 : routeChannel.RoughnessSegmentTable.IndexOf(segmentRight);

                        // With a table in distance order and Rough values 0.05, -1, 0.03, -1,
                        // 0.06, LeftChannel 120 turns the first into 0.06, RightChannel scales the
                        // last, and CenterChannel scales the three from marker to marker, so a
                        // positive percentage keeps the markers negative.
                        for (int cnt = 0; cnt < roughnessSegments.Count; cnt++) {
                            if (cnt < indexLeft) {
                                roughnessSegments[cnt].Rough = roughnessSegments[cnt].Rough*(LeftChannel/(decimal) 100.0);
                            }
                            else if (cnt > indexRight) {
                                roughnessSegments[cnt].Rough = roughnessSegments[cnt].Rough*(RightChannel/(decimal) 100.0);
                            }
                            else {
                                roughnessSegments[cnt].Rough = roughnessSegments[cnt].Rough*(CenterChannel/(decimal) 100.0);
                            }
                        }
                    }
                }

                // StandHyd.
                if (StandHydCn != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        standHyd.LossMethod.Cn = standHyd.LossMethod.Cn*(StandHydCn/(decimal) 100.0);
                    }
                }
                if (StandHydIa != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        standHyd.LossMethod.Ia = standHyd.LossMethod.Ia*(StandHydIa/(decimal) 100.0);
                    }
                }
                if (StandHydLgp != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        standHyd.Lgp = standHyd.Lgp*(StandHydLgp/(decimal) 100.0);
                    }
                }
                if (StandHydTimp != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        // Timp and Ximp are capped at 0.99 after scaling, e.g. 0.8 at 150 gives
                        // 1.2 and is stored as 0.99.
                        standHyd.Timp = Math.Min(standHyd.Timp*StandHydTimp/(decimal) 100.0, (decimal) 0.99);
                    }
                }
                if (StandHydXimp != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        standHyd.Ximp = Math.Min(standHyd.Ximp*StandHydXimp/(decimal) 100.0, (decimal) 0.99);
                    }
                }
                if (StandHydSlpp != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        standHyd.Slpp = standHyd.Slpp*(StandHydSlpp/(decimal) 100.0);
                    }
                }
                if (StandHydSlpi != 100) {
                    foreach (StandHyd standHyd in SelectedGlyphs.OfType<StandHyd>()) {
                        standHyd.Slpi = standHyd.Slpi*(StandHydSlpi/(decimal) 100.0);
                    }
                }

                // NashHyd.
                if (NashHydCn != 100) {
                    // NasHyd values, like the StandHyd values other than Timp and Ximp, are scaled
                    // with no cap.
                    foreach (NasHyd nasHyd in SelectedGlyphs.OfType<NasHyd>()) {
                        nasHyd.Cn = nasHyd.Cn*(NashHydCn/(decimal) 100.0);
                    }
                }
                if (NashHydIa != 100) {
                    foreach (NasHyd nasHyd in SelectedGlyphs.OfType<NasHyd>()) {
                        nasHyd.Ia = nasHyd.Ia*(NashHydIa/(decimal) 100.0);
                    }
                }
                if (NashHydTp != 100) {
                    foreach (NasHyd nasHyd in SelectedGlyphs.OfType<NasHyd>()) {
                        nasHyd.Tp = nasHyd.Tp*(NashHydTp/(decimal) 100.0);
                    }
                }
                if (NashHydN != 100) {
                    foreach (NasHyd nasHyd in SelectedGlyphs.OfType<NasHyd>()) {
                        nasHyd.N = nasHyd.N*(NashHydN/(decimal) 100.0);
                    }
                }
                isSucceeded = true;
            }
            catch (Exception ex) {
                Logger.Log.Debug(ex);
            }

            return isSucceeded;
        }
        #endregion
        #endregion
    }
}

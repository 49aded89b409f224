/*
 * Computes flood-analysis results for every node and link of an SWMM scenario and writes them onto
 * the scenario's glyphs, using the threshold properties bound to the view. Heads and depths come
 * either from the selected run's binary output (report.bin in its temp folder) or, when
 * RunSelected is false, from a chosen point layer matched by ID. UpdateMapResults first resets
 * each link to a default result. Each node then raises the results of its adjacent links to the
 * most severe level seen, ranked by the enum's numeric values. Storm nodes use one surcharge
 * threshold, while other junctions grade conduits by freeboard bands and flag shallow pipes. Road
 * features can then be tagged from the nearest overland junction, and the map is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects;
using VO3.Properties;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using System.Windows;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using VALRENO.Common;
using VO3.Wrapper;

namespace VO3.GIS.SWMM
{
    public class UpdateMapResultsViewModel : ViewModelBase
    {
        #region Private Members
        private ScenarioSWMM _scenario;
        public IRun _selectedRun;
        private bool _runSelected = true;
        /// <summary>
        /// Freeboard bands compared against junction MaxDepth minus peak depth: at or below Level1
        /// is the most severe band, and at or below Level2 is the middle band. With the defaults
        /// 1.8 and 2.8, a freeboard of 2.0 gives SurchargeBetween.
        /// </summary>
        private decimal _minorNodeFreeboardLevel1 = new decimal(1.8);
        private decimal _minorNodeFreeboardLevel2 = new decimal(2.8);
        /// <summary>
        /// A conduit is flagged Shallow when the junction rim (invert plus MaxDepth) sits less than
        /// this far above the conduit crown.
        /// </summary>
        private decimal _minorNodeShallowPipeLevel = new decimal(1.8);
        /// <summary>
        /// Storm-node threshold; the node is Surcharge only when FloodAnalysisDepth is strictly
        /// greater than this.
        /// </summary>
        private decimal _majorNodeSurchargeLevel = new decimal(0.3);
        private bool _reverseSlopeDrivewayUpdate;
        /// <summary>
        /// Compared with &gt;= against the FloodAnalysisDepth of the overland junction nearest to
        /// each road feature.
        /// </summary>
        private decimal _reverseSlopeDrivewaySurchargeLevel = new decimal(0.15);
        private ImportedLayer _reverseSlopeDrivewayLayer;
        /// <summary>
        /// Name of the road-layer field that receives the Surcharge or NoSurcharge text.
        /// </summary>
        private string _reverseSlopeDrivewayLayerField;
        /// <summary>
        /// Source of heads when RunSelected is false; rows are matched to nodes through
        /// PointIdField.
        /// </summary>
        private ImportedLayer _pointLayer;
        private ImportedLayer _lineLayer;

        #endregion

        #region Commands


        #endregion Commands

        #region Public Constructors

        #endregion Public Constructors

        #region Public Properties


        public ImportedLayer PointLayer
        {
            get { return _pointLayer; }
            set
            {
                _pointLayer = value;
                OnPropertyChanged("PointLayer");
            }
        }
        /// <summary>
        /// Field whose value is compared with each node's NHYD in the attribute query.
        /// </summary>
        public string PointIdField { get; set; }

        /// <summary>
        /// Field read as the node's head; depth is then derived from it by subtracting the node
        /// invert.
        /// </summary>
        public string PointHeadField { get; set; }


        #region properties

        public bool RunSelected
        {
            get { return _runSelected; }
            set
            {
                if (_runSelected == value)
                    return;
                _runSelected = value;
                OnPropertyChanged("RunSelected");
            }
        }
        public ScenarioSWMM Scenario
        {
            get { return this._scenario; }
            set
            {
                if (_scenario == value) return;
                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        public IRun SelectedRun
        {
            get { return _selectedRun; }
            set
            {
                if (_selectedRun == value) return;
                _selectedRun = value;
                OnPropertyChanged("SelectedRun");
            }
        }

        public decimal MinorNodeFreeboardLevel1
        {
            get { return _minorNodeFreeboardLevel1; }
            set
            {
                if (_minorNodeFreeboardLevel1 == value)
                    return;
                _minorNodeFreeboardLevel1 = value;
                OnPropertyChanged("MinorNodeFreeboardLevel1");
            }
        }
        public decimal MinorNodeFreeboardLevel2
        {
            get { return _minorNodeFreeboardLevel2; }
            set
            {
                if (_minorNodeFreeboardLevel2 == value)
                    return;
                _minorNodeFreeboardLevel2 = value;
                OnPropertyChanged("MinorNodeFreeboardLevel2");
            }
        }
        public decimal MinorNodeShallowPipeLevel
        {
            get { return _minorNodeShallowPipeLevel; }
            set
            {
                if (_minorNodeShallowPipeLevel == value)
                    return;
                _minorNodeShallowPipeLevel = value;
                OnPropertyChanged("MinorNodeShallowPipeLevel");
            }
        }
        public decimal MajorNodeSurchargeLevel
        {
            get { return _majorNodeSurchargeLevel; }
            set
            {
                if (_majorNodeSurchargeLevel == value)
                    return;
                _majorNodeSurchargeLevel = value;
                OnPropertyChanged("MajorNodeSurchargeLevel");
            }
        }

        public bool ReverseSlopeDrivewayUpdate
        {
            get { return _reverseSlopeDrivewayUpdate; }
            set
            {
                if (_reverseSlopeDrivewayUpdate == value)
                    return;
                _reverseSlopeDrivewayUpdate = value;
                OnPropertyChanged("ReverseSlopeDrivewayUpdate");
            }
        }

        public decimal ReverseSlopeDrivewaySurchargeLevel
        {
            get { return _reverseSlopeDrivewaySurchargeLevel; }
            set
            {
                if (_reverseSlopeDrivewaySurchargeLevel == value)
                    return;
                _reverseSlopeDrivewaySurchargeLevel = value;
                OnPropertyChanged("ReverseSlopeDrivewaySurchargeLevel");
            }
        }

        public ImportedLayer ReverseSlopeDrivewayLayer
        {
            get { return _reverseSlopeDrivewayLayer; }
            set
            {
                if (_reverseSlopeDrivewayLayer == value)
                    return;
                _reverseSlopeDrivewayLayer = value;
                OnPropertyChanged("ReverseSlopeDrivewayLayer");
                // A field chosen for the previous layer may not exist on the new one. Clearing it
                // makes UpdateMapResults stop with a prompt while the driveway update is switched
                // on.
                ReverseSlopeDrivewayLayerField = null;
            }
        }

        public string ReverseSlopeDrivewayLayerField
        {
            get { return _reverseSlopeDrivewayLayerField; }
            set
            {
                if (_reverseSlopeDrivewayLayerField == value)
                    return;
                _reverseSlopeDrivewayLayerField = value;
                OnPropertyChanged("ReverseSlopeDrivewayLayerField");
            }
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Ranks by Convert.ToInt32, so severity follows the declared numeric values, and a tie
        /// returns secondValue. This acts as the max-severity merge: SurchargeBetween (2) against
        /// SurchargeBelowFreeboard2 (1) returns SurchargeBetween.
        /// </summary>
        private Enum GetHighestEnumValue(Enum firstValue, Enum secondValue)
        {
            if (Convert.ToInt32(firstValue) > Convert.ToInt32(secondValue))
                return firstValue;
            else
                return secondValue;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns true only when every step finishes. A validation prompt or an exception returns
        /// false. Scenario must be set, and SelectedRun must be set when RunSelected is true.
        /// </summary>
        public Boolean UpdateMapResults()
        {
            var result = false;
            SWMMOutputReader swmmOutputReader = new SWMMOutputReader();
            try
            {
                // The driveway field is checked first. The output file is then opened inside the
                // condition itself, which leaves the reader ready for the GetSwmmResult calls
                // below.
                if (_reverseSlopeDrivewayUpdate && string.IsNullOrEmpty(ReverseSlopeDrivewayLayerField))
                    System.Windows.MessageBox.Show(Resources.UPDATEMAPRESULTS_E_LAYERFIELDREQUIRED, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK);
                else if (_runSelected && !swmmOutputReader.OpenSwmmOutFile(SelectedRun.TempFolderPath + "report.bin"))
                    System.Windows.MessageBox.Show(Resources.VO3_E_NORESULTS, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK);
                else
                {
                    // Point-layer mode needs the layer and both field names; a missing one stops
                    // the update before any glyph is changed.
                    if (!_runSelected && (PointLayer == null || (string.IsNullOrWhiteSpace(PointHeadField) || string.IsNullOrWhiteSpace(PointIdField))))
                    {
                        System.Windows.MessageBox.Show(Resources.VO3_E_FIELDS, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK);
                        return result;
                    }
                    #region Set default Surchrage, PipeLevel Result for Links
                    // The node pass only raises link results and parses the existing string back
                    // into the enum. Without this reset, results from an earlier update would
                    // carry over. Storm links get an empty pipe level because only non-storm
                    // conduits are graded for depth below the rim.
                    foreach (Link item in _scenario.Glyphs.OfType<Link>().Where(item => item.SystemType.Equals(SewageType.Storm)))
                    {
                        item.FloodAnalysisResult = MajorNodeSurcharge.NoSurcharge.ToString();
                        item.FloodAnalysisPipeLevel = string.Empty;
                    }

                    foreach (Link item in _scenario.Glyphs.OfType<Link>().Where(item => !item.SystemType.Equals(SewageType.Storm)))
                    {
                        item.FloodAnalysisResult = MinorNodeSurcharge.NoSurcharge.ToString();
                        item.FloodAnalysisPipeLevel = MinorNodePipeLevel.NotShallow.ToString();
                    }
                    #endregion
                    #region Update Surchrage, PipeLevel Result and Node Depth
                    foreach (Node node in _scenario.Glyphs.OfType<Node>())
                    {
                        // Nodes without a result are skipped by continue, so their own
                        // FloodAnalysisDepth and FloodAnalysisResult keep their earlier values.
                        decimal head = 0;
                        double depth = 0;

                        if (_runSelected)
                        {
                            SWMMOutputReader.SWMMObject swmmOutput = swmmOutputReader.GetSwmmResult(node);
                            if (swmmOutput == null)
                                continue;
                            // DataTable.Compute takes the maximum of the Head and Depth columns
                            // across all rows of the node's result table, which gives the peak
                            // values.
                            head = Convert.ToDecimal(swmmOutput.Results.Compute("max(Head)", string.Empty));
                            depth = Convert.ToDouble(swmmOutput.Results.Compute("max(Depth)", string.Empty));
                        }
                        else
                        {
                            using(ComReleaser comReleaser = new ComReleaser())
                            {
                                IQueryFilter queryFilter = new QueryFilterClass();
                                // The field name is double-quoted with inner double quotes
                                // doubled, and the NHYD text is single-quoted with inner single
                                // quotes doubled; a null NHYD becomes an empty literal. For
                                // example, A'1 becomes 'A''1'.
                                queryFilter.WhereClause = string.Format("\"{0}\" = '{1}'", PointIdField.Replace("\"", "\"\""), (Convert.ToString(node.NHYD) ?? string.Empty).Replace("'", "''"));
                                // A recycling cursor is used, and only the first matching row is
                                // read.
                                ICursor cursor = ((ITable)PointLayer.ArcLayer).Search(queryFilter, true);
                                // The ComReleaser frees the cursor and filter when the using block
                                // exits, including the exit through continue.
                                comReleaser.ManageLifetime(cursor);
                                comReleaser.ManageLifetime(queryFilter);
                                IRow row = cursor.NextRow();
                                if (row != null)
                                {
                                    int fieldIndex = row.Fields.FindField(PointHeadField);
                                    head = Convert.ToDecimal(row.get_Value(fieldIndex));
                                    // The layer supplies only head, so depth is head minus invert:
                                    // head 102.5 at invert 100.0 gives 2.5.
                                    depth = Convert.ToDouble(head) - node.InvertEl;
                                }
                                else
                                    continue;
                            }
                        }

                        if (node.SystemType.Equals(SewageType.Storm))
                        {
                            MajorNodeSurcharge majorNodeSurcharge = MajorNodeSurcharge.NoSurcharge;
                            node.FloodAnalysisDepth = 0;
                            // Head 101.0, invert 100.0 and ResultOffset 0.5 give 0.5, which
                            // exceeds the default 0.3, so the result is Surcharge.
                            node.FloodAnalysisDepth = Convert.ToDouble(head) - node.InvertEl - Convert.ToDouble(node.ResultOffset);
                            if (node.FloodAnalysisDepth > Convert.ToDouble(MajorNodeSurchargeLevel))
                                majorNodeSurcharge = MajorNodeSurcharge.Surcharge;
                            node.FloodAnalysisResult = majorNodeSurcharge.ToString();

                            // The union drops links that are both parent and child. Each adjacent
                            // storm link keeps the worse of its current result and this node's, so
                            // the final value does not depend on node order.
                            foreach (var item in node.ParentGlyphs.Union(node.ChildGlyphs).OfType<Link>().Where(item => item.SystemType.Equals(SewageType.Storm)))
                                item.FloodAnalysisResult = GetHighestEnumValue(majorNodeSurcharge, ((MajorNodeSurcharge)Enum.Parse(typeof(MajorNodeSurcharge), item.FloodAnalysisResult))).ToString();
                        }
                        else
                        {
                            MinorNodeSurcharge minorNodeSurcharge = MinorNodeSurcharge.NoSurcharge;
                            if (node is Junction)
                            {
                                // For junctions the stored depth is the freeboard: MaxDepth 3.0
                                // with a peak depth of 1.0 stores 2.0.
                                node.FloodAnalysisDepth = Convert.ToDouble((node as Junction).MaxDepth - depth);
                                List<Conduit> conduits = node.ParentGlyphs.OfType<Conduit>().Where(item => !item.SystemType.Equals(SewageType.Storm)).ToList();
                                conduits.AddRange(node.ChildGlyphs.OfType<Conduit>().Where(item => !item.SystemType.Equals(SewageType.Storm)));
                                foreach (Conduit conduit in conduits)
                                {
                                    double downStreamInvertConduit = 0;
                                    // The crown elevation (invert plus MaxDepth) is taken at the
                                    // conduit end chosen by whether the conduit is among this
                                    // node's children.
                                    if (node.ChildGlyphs.Contains(conduit))
                                        downStreamInvertConduit = conduit.UpStreamInvert + conduit.MaxDepth;
                                    else
                                        downStreamInvertConduit = conduit.DownStreamInvert + conduit.MaxDepth;

                                    // Rim 103.0 (invert 100 plus MaxDepth 3) against a crown of
                                    // 101.5 leaves 1.5, below 1.8, so the conduit is Shallow.
                                    // Nothing resets it here, so one node is enough to flag the
                                    // conduit.
                                    if (node.InvertEl + (node as Junction).MaxDepth - downStreamInvertConduit < Convert.ToDouble(this._minorNodeShallowPipeLevel))
                                        conduit.FloodAnalysisPipeLevel = MinorNodePipeLevel.Shallow.ToString();

                                    // Starting from the conduit's current result keeps the grade
                                    // already set by the node at its other end.
                                    MinorNodeSurcharge minorNodeSurchargeConduit = (MinorNodeSurcharge)Enum.Parse(typeof(MinorNodeSurcharge), conduit.FloodAnalysisResult);

                                    // The conduit is surcharged when the water surface rises above
                                    // its crown. Invert 100 with depth 2.0 against a crown of
                                    // 101.5 qualifies; MaxDepth 3 then gives a freeboard of 1.0,
                                    // which is at or below 1.8, so the result is
                                    // SurchargeAboveFreeboard1.
                                    if (node.InvertEl + depth > downStreamInvertConduit)
                                    {
                                        decimal freeboard = Convert.ToDecimal((node as Junction).MaxDepth - depth);
                                        if (freeboard <= _minorNodeFreeboardLevel1)
                                            minorNodeSurchargeConduit = (MinorNodeSurcharge)GetHighestEnumValue(minorNodeSurchargeConduit, MinorNodeSurcharge.SurchargeAboveFreeboard1);
                                        else if (freeboard <= _minorNodeFreeboardLevel2)
                                            minorNodeSurchargeConduit = (MinorNodeSurcharge)GetHighestEnumValue(minorNodeSurchargeConduit, MinorNodeSurcharge.SurchargeBetween);
                                        else
                                            minorNodeSurchargeConduit = (MinorNodeSurcharge)GetHighestEnumValue(minorNodeSurchargeConduit, MinorNodeSurcharge.SurchargeBelowFreeboard2);
                                    }
                                    // The node takes the worst grade among its non-storm conduits.
                                    minorNodeSurcharge = (MinorNodeSurcharge)GetHighestEnumValue(minorNodeSurcharge, minorNodeSurchargeConduit);
                                    conduit.FloodAnalysisResult = minorNodeSurchargeConduit.ToString();
                                }
                            }
                            else
                                node.FloodAnalysisDepth = Convert.ToDouble(head) - node.InvertEl;
                            // Non-junction minor nodes never enter the conduit loop, so they keep
                            // NoSurcharge.
                            node.FloodAnalysisResult = minorNodeSurcharge.ToString();
                        }
                    }
                    #endregion
                    #region Reverse Slope Driveway

                    if (_reverseSlopeDrivewayUpdate)
                    {
                        // The field index is resolved once on the road layer's feature class and
                        // reused for every feature.
                        int matchedRoadFieldIndex = ((IFeatureLayer)ReverseSlopeDrivewayLayer.ArcLayer).FeatureClass.FindField(_reverseSlopeDrivewayLayerField);
                        // The empty where clause visits every road feature. Each feature's shape
                        // is used as a point to find the nearest junction whose SystemType is
                        // 'Overland'.
                        foreach (IFeature roadFeature in global::GIS.BusinessObjects.GISFunctions.GetFeatures(((IFeatureLayer)ReverseSlopeDrivewayLayer.ArcLayer), string.Empty, true))
                        {
                            IFeature nodeFeature = global::GIS.BusinessObjects.GISFunctions.GetNearestFeature(((IFeatureLayer)Scenario.GISMap.GetLocalLayer(typeof(Junction)).ArcLayer), roadFeature.Shape as ESRI.ArcGIS.Geometry.IPoint, "SystemType = 'Overland'");
                            if (nodeFeature != null)
                            {
                                Node node = Scenario.GISMap.GetGlyph(nodeFeature) as Node;
                                if (node != null)
                                {
                                    // Each feature is written and stored on its own: a depth of
                                    // 0.2 against the default 0.15 writes Surcharge.
                                    roadFeature.set_Value(matchedRoadFieldIndex, node.FloodAnalysisDepth >= Convert.ToDouble(ReverseSlopeDrivewaySurchargeLevel) ? MajorNodeSurcharge.Surcharge.ToString() : MajorNodeSurcharge.NoSurcharge.ToString());
                                    roadFeature.Store();
                                }
                            }
                        }
                    }

                    #endregion
                    // The map is refreshed only once it has been initialized.
                    if (Scenario.MapIntialized)
                        Scenario.GISMap.Refresh();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Changes already made to glyphs or features before the exception stay in place,
                // and the method returns false.
                Logger.Log.Debug(ex);
                System.Windows.MessageBox.Show(Resources.UPDATEMAPRESULTS_E_FAILED, Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK);
            }
            return result;
        }

        #endregion

        #region Private Enum

        /// <summary>
        /// The numeric values set the severity order used by GetHighestEnumValue. Member names are
        /// stored as text in FloodAnalysisResult and parsed back, so renaming a member changes the
        /// stored values.
        /// </summary>
        private enum MinorNodeSurcharge { NoSurcharge = 0, SurchargeBelowFreeboard2 = 1, SurchargeBetween = 2, SurchargeAboveFreeboard1 = 3 }
        private enum MajorNodeSurcharge { NoSurcharge = 0, Surcharge = 1 }
        private enum MinorNodePipeLevel { NotShallow = 0, Shallow = 1 }

        #endregion
    }
}

/*
 * Fills endpoint attributes of every pipe in a line layer from coded point features near its two
 * ends. At the start point it looks for points labelled MHCR, DSINV and DSOBV, and at the end
 * point for MHCR, USINV and USOBV. Each search stays within Tolerance and filters on the label
 * field. Results go into sixteen double fields that are created on demand: centre coordinates,
 * elevations and match counts. Existing non-zero values are kept, each pipe is stored after its
 * searches, and errors are logged per pipe.
 */
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;

namespace VO3.GIS
{
    public class PipePropertyCalculatorViewModel : ViewModelBase
    {
        ImportedLayer _pointLayer;
        public ImportedLayer PointLayer 
        {
            get { return _pointLayer; }
            set 
            {
                _pointLayer = value; OnPropertyChanged("PointLayer"); 
            }
        }

        ImportedLayer _lineLayer;
        public ImportedLayer LineLayer 
        {
            get { return _lineLayer; }
            set 
            {
                _lineLayer = value; OnPropertyChanged("LineLayer"); 
            }
        }

        public string LabelField { get; set; }
        public string ElevationField { get; set; }

        public Scenario Scenario { get; set; }
        /// <summary>
        /// Search distance passed unchanged to every endpoint query; the constructor sets it to 3.
        /// </summary>
        public int Tolerance { get; set; }

        public PipePropertyCalculatorViewModel()
        {
            Scenario = Scenario.ActiveScenario;
            Tolerance = 3;
        }

        /// <summary>
        /// Same lookup-or-create as in the manhole view model: a -1 from FindField triggers
        /// AddField, then the index is fetched again.
        /// </summary>
        int FindCreateField(string name, esriFieldType fieldType, ImportedLayer layer)
        {
            IFeatureLayer ifeatureLayer = layer.ArcLayer as IFeatureLayer;
            int fieldID = ifeatureLayer.FeatureClass.FindField(name);
            if (fieldID == -1)
            {
                ifeatureLayer.FeatureClass.AddField(new FieldClass { Name = name, Type = fieldType });
                fieldID = ifeatureLayer.FeatureClass.FindField(name);
            }
            return fieldID;
        }

        void SetIfEmpty(int fieldID, double value, IFeature feature)
        {
            object current = feature.get_Value(fieldID);
            if (current is DBNull || Convert.ToDouble(current) == 0)
            {
                feature.set_Value(fieldID, value);
            }
        }

        public void CalculateFields()
        {
            // All sixteen fields are ensured before the point layer is checked, so they are added
            // to the line layer even when the run stops at the label-field check below.
            int up_x = FindCreateField("X1", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_y = FindCreateField("Y1", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_z_center = FindCreateField("Z1_CENTRE", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_z_count = FindCreateField("Z1COUNTMHC", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_z_dsinv = FindCreateField("USINV", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_z_dsinv_count = FindCreateField("USINVCOUNT", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_z_dsobv = FindCreateField("USOBV", esriFieldType.esriFieldTypeDouble, LineLayer);
            int up_z_dsobv_count = FindCreateField("USOBVCOUNT", esriFieldType.esriFieldTypeDouble, LineLayer);

            int down_x = FindCreateField("X2", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_y = FindCreateField("Y2", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_z_center = FindCreateField("Z2_CENTRE", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_z_count = FindCreateField("Z2COUNTMHC", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_z_ussinv = FindCreateField("DSINV", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_z_ussinv_count = FindCreateField("DSINVCOUNT", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_z_usobv = FindCreateField("DSOBV", esriFieldType.esriFieldTypeDouble, LineLayer);
            int down_z_usobv_count = FindCreateField("DSOBVCOUNT", esriFieldType.esriFieldTypeDouble, LineLayer);


            int elevation = (PointLayer.ArcLayer as FeatureLayerClass).FindField(ElevationField);

            // Without the label field, none of the equality filters below could be evaluated, so
            // the method returns having created fields but updated no pipe.
            if ((PointLayer.ArcLayer as FeatureLayerClass).FindField(LabelField) == -1)
                return;

            List<IFeature> lrPipeFeaturesList = LineLayer.GetAllArcFeatures(true).ToList();

            foreach (IFeature fetPipe in lrPipeFeaturesList)
            {
                try
                {
                    
                    // If the shape is not a polyline, pipeline is null and the next line throws,
                    // which the outer catch logs.
                    IPolyline pipeline = fetPipe.Shape as IPolyline;
                    // FromPoint is treated as the upstream end and ToPoint as the downstream end,
                    // so reversing a line's digitised direction swaps which fields it fills.
                    IPoint upMHPoint = pipeline.FromPoint;
                    IPoint dbMHPoint = pipeline.ToPoint;


                    //UP Node Up Manhole
                    List<IFeature> fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(upMHPoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, string.Concat(LabelField, "='MHCR'")).ToList<IFeature>();
                    // The filter is built as LabelField='MHCR'; the first feature returned
                    // supplies X, Y and elevation, and the number of matches goes into the count
                    // field.
                    if (fetBeneaths.Count > 0)
                    {

                        IFeature fetUpMH = fetBeneaths.First<IFeature>();
                        IPoint upMHCenter = fetUpMH.Shape as IPoint;


                        SetIfEmpty(up_x, upMHCenter.X, fetPipe);
                        SetIfEmpty(up_y, upMHCenter.Y, fetPipe);
                        SetIfEmpty(up_z_center, Convert.ToDouble(fetUpMH.get_Value(elevation)), fetPipe);
                        SetIfEmpty(up_z_count, fetBeneaths.Count(), fetPipe);
                    }

                    //Up Code Down Manhole
                    fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(upMHPoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, string.Concat(LabelField, "='DSINV'")).ToList<IFeature>();
                    if (fetBeneaths.Count > 0)
                    {

                        // OrderBy on the raw field values picks the lowest elevation: DSINV
                        // matches at 10.2 and 9.8 write 9.8 into USINV and 2 into USINVCOUNT.
                        var minDownInv = fetBeneaths.Select(item => item.get_Value(elevation)).OrderBy(item => item).First();
                        SetIfEmpty(up_z_dsinv, Convert.ToDouble(minDownInv), fetPipe);
                        SetIfEmpty(up_z_dsinv_count, fetBeneaths.Count(), fetPipe);
                    }

                    fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(upMHPoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, string.Concat(LabelField, "='DSOBV'")).ToList<IFeature>();
                    if (fetBeneaths.Count > 0)
                    {

                        // Same minimum rule for DSOBV points, stored in USOBV and USOBVCOUNT.
                        var minDownInv = fetBeneaths.Select(item => item.get_Value(elevation)).OrderBy(item => item).First();

                        SetIfEmpty(up_z_dsobv, Convert.ToDouble(minDownInv), fetPipe);
                        SetIfEmpty(up_z_dsobv_count, fetBeneaths.Count(), fetPipe);
                    }

                    //DownCode Down manhole
                    fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(dbMHPoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, string.Concat(LabelField, "='MHCR'")).ToList<IFeature>();
                    // The downstream end repeats the MHCR search to fill X2, Y2, Z2_CENTRE and
                    // Z2COUNTMHC.
                    if (fetBeneaths.Count > 0)
                    {

                        IFeature fetDownMH = fetBeneaths.First<IFeature>();
                        IPoint downMHCenter = fetDownMH.Shape as IPoint;


                        SetIfEmpty(down_x, downMHCenter.X, fetPipe);
                        SetIfEmpty(down_y, downMHCenter.Y, fetPipe);
                        SetIfEmpty(down_z_center, Convert.ToDouble(fetDownMH.get_Value(elevation)), fetPipe);
                        SetIfEmpty(down_z_count, fetBeneaths.Count(), fetPipe);
                    }

                    fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(dbMHPoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, string.Concat(LabelField, "='USINV'")).ToList<IFeature>();
                    if (fetBeneaths.Count > 0)
                    {
                        // At the downstream end OrderByDescending takes the highest elevation:
                        // USINV matches at 8.1 and 8.4 put 8.4 into DSINV and 2 into DSINVCOUNT.
                        var maxUpInv = fetBeneaths.Select(item => item.get_Value(elevation)).OrderByDescending(item => item).First();
                        SetIfEmpty(down_z_ussinv, Convert.ToDouble(maxUpInv), fetPipe);
                        SetIfEmpty(down_z_ussinv_count, fetBeneaths.Count(), fetPipe);
                    }

                    fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(dbMHPoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, string.Concat(LabelField, "='USOBV'")).ToList<IFeature>();
                    if (fetBeneaths.Count > 0)
                    {

                        // Highest USOBV elevation goes into DSOBV, and its match count into
                        // DSOBVCOUNT.
                        var maxUpInv = fetBeneaths.Select(item => item.get_Value(elevation)).OrderByDescending(item => item).First();

                        SetIfEmpty(down_z_usobv, Convert.ToDouble(maxUpInv), fetPipe);
                        SetIfEmpty(down_z_usobv_count, fetBeneaths.Count(), fetPipe);
                    }

                    try
                    {
                        // Store runs once per pipe after all six searches, so a throw in any
                        // search skips saving for that pipe; a failed Store is retried once before
                        // reaching the outer catch.
                        fetPipe.Store();

                    }
                    catch { fetPipe.Store(); }
                }
                catch (System.Exception ex)
                {
                    //To handle the error if the pipe is isolated
                    Logger.Log.Debug(ex);
                }
            }
        }
    }
}

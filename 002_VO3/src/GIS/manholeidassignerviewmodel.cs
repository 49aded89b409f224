/*
 * For each feature in the survey layer, looks for point-layer features within Tolerance and copies
 * the first match's label value into the survey feature's ManholeId field, creating that field if
 * it is absent. Values already present are kept. Each feature is stored right after its search,
 * and failures are logged per feature so one bad record does not stop the run.
 */
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using System.Collections.Generic;
using System.Linq;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;

namespace VO3.GIS
{
    public class ManholeIdAssignerViewModel : ViewModelBase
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

        ImportedLayer _surveyLayer;
        public ImportedLayer SurveyLayer 
        {
            get { return _surveyLayer; }
            set 
            {
                _surveyLayer = value; OnPropertyChanged("SurveyLayer"); 
            }
        }

        public string LabelField { get; set; }

        public Scenario Scenario { get; set; }
        public int Tolerance { get; set; }

        public ManholeIdAssignerViewModel()
        {
            Scenario = Scenario.ActiveScenario;
            // Default search distance passed to every GetAllFeatureCloseToPoint call.
            Tolerance = 3;
        }

        /// <summary>
        /// Returns the index of the named field; when FindField reports -1 it adds the field and
        /// looks it up again, because AddField does not return the index.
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

        /// <summary>
        /// Null and whitespace-only text count as empty: a stored " " is replaced, while any
        /// existing id is kept.
        /// </summary>
        void SetIfEmpty(int fieldID, object value, IFeature feature)
        {
            string currentValue = (feature.get_Value(fieldID) ?? string.Empty).ToString();
            if (string.IsNullOrWhiteSpace(currentValue))
            {
                feature.set_Value(fieldID, value);
            }
        }

        public void CalculateFields()
        {
            int structureId = FindCreateField("ManholeId", esriFieldType.esriFieldTypeString, SurveyLayer);

            int mhLabelField = (PointLayer.ArcLayer as FeatureLayerClass).FindField(LabelField);

            List<IFeature> lrSurveyFeaturesList = SurveyLayer.GetAllArcFeatures(true).ToList();

            foreach (IFeature fetSurvey in lrSurveyFeaturesList)
            {
                try
                {

                    IPoint manholePoint = fetSurvey.Shape as IPoint;
                    // An empty filter string is passed, so any point-layer feature near the survey
                    // point can match; only the first one returned is used.
                    List<IFeature> fetBeneaths = GISFunctions.GetAllFeatureCloseToPoint(manholePoint, PointLayer.ArcLayer as FeatureLayerClass, Scenario.GISMap.ArcMap, Tolerance, "").ToList<IFeature>();
                    if (fetBeneaths.Count > 0)
                    {

                            IFeature fetBendMH = fetBeneaths.First<IFeature>();
                            IPoint downBendMHPoint = fetBendMH.Shape as IPoint;


                            SetIfEmpty(structureId, fetBendMH.get_Value(mhLabelField), fetSurvey);
                    }
                    try
                    {
                        // A failed Store is retried once; a second failure falls to the outer
                        // catch and is logged.
                        fetSurvey.Store();

                    }
                    catch { fetSurvey.Store(); }
                }
                catch (System.Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }
        }
    }
}

/*
 * Represents a map layer loaded from a file. The path is held as a RelativeFilePath whose
 * SaveFilePath callback reports the owning project's file path. The ArcObjects layer is loaded
 * lazily from the current path on first access, and the coordinate system is derived from that
 * layer's spatial reference. An assigned coordinate system is instead passed to
 * GISFunctions.ChangeSpatialReference.
 */
using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
using VALRENO;

namespace VO3.BusinessObjects.GIS.Layer
{
    [DataContract]
    public class ImportedLayer : GenericLayer
    {
        private RelativeFilePath _relativeFilePath;

        /// <summary>
        /// Kept under the serialized name _filePath so data saved that way still loads. With Order
        /// 1 it is read before FilePath, which replaces the whole path object whenever the data
        /// carries one.
        /// </summary>
        [ObsoleteAttribute]
        [DataMember(Name = "_filePath", Order = 1)]
        public String FileName
        {
            get { return FilePath.CurrentFilePath; }
            set
            {
                // A null path is ignored, but the change notification is still raised.
                if (value != null) { FilePath.CurrentFilePath = value; }
                OnPropertyChanged("FileName");
            }
        }

        [DataMember(Order = 2)]
        public RelativeFilePath FilePath
        {
            get
            {
                // The callback is installed once per RelativeFilePath object. That includes an
                // object assigned by the setter or by deserialization without a callback, which
                // gets one on the next get.
                _relativeFilePath = _relativeFilePath ?? new RelativeFilePath();
                if (_relativeFilePath.SaveFilePath == null)
                {
                    _relativeFilePath.SaveFilePath = () =>
                        {
                            String projBase = null;
                            // Returns null unless the layer has a parent map with a scenario. The
                            // active project is used only when that scenario has no project of its
                            // own.
                            if (ParentMap != null && ParentMap.Scenario != null)
                            {
                                if (ParentMap.Scenario.Project != null) { projBase = ParentMap.Scenario.Project.FilePath; }
                                else if (Project.ActiveProject != null) { projBase = Project.ActiveProject.FilePath; }
                            }
                            return projBase;
                        };
                }
                return _relativeFilePath;
            }
            set
            {
                // Null assignments are ignored, so the current path object is kept.
                if (value != null) { _relativeFilePath = value; }
            }
        }
       

        public override ILayer ArcLayer
        {
            get
            {
                if (_arcLayer == null)
                {
                    // If loading returns null, nothing is set up, and the next access tries again.
                    _arcLayer = GISFunctions.LoadEsriLayer(FilePath.CurrentFilePath);

                    if (_arcLayer != null)
                    {
                        // A stored Name wins and is pushed to the layer; otherwise the layer's own
                        // name is adopted.
                        if (!string.IsNullOrEmpty(Name))
                        {
                            _arcLayer.Name = Name;
                        }
                        else
                        {
                            Name = _arcLayer.Name;
                        }
                        // Visibility, renderer, legend collapse and labels are applied only on
                        // this first successful load.
                        _arcLayer.Visible = Visible;
                        SetupSymbolRenderer();
                        GISFunctions.CollapseLayerLegendGroup(_arcLayer);
                        UpdateLabelExpression();
                    }
                }
                return _arcLayer;
            }
            set
            {
                SetModified(_arcLayer, value);
                _arcLayer = value;
                OnPropertyChanged("ArcLayer");
            }
        }

        public IRasterLayer RasterLayer
        {
            get { return ArcLayer as IRasterLayer; }
        }

        public override BaseCoordinateSystem CoordinateSystem
        {
            get
            {
                if (_coordinateSystem == null)
                {
                    // The spatial reference is read from the loaded layer, so this getter loads
                    // the layer if needed, and the layer must implement IGeoDataset. References of
                    // neither kind get an UnknownCS.
                    if (((IGeoDataset)ArcLayer).SpatialReference is IProjectedCoordinateSystem)
                    {
                        _coordinateSystem = new ProjectedCS(this);
                    }
                    else if (((IGeoDataset)ArcLayer).SpatialReference is IGeographicCoordinateSystem)
                    {
                        _coordinateSystem = new GeographicCS(this);
                    }
                    else
                    {
                        _coordinateSystem = new UnknownCS();
                    }
                }

                return _coordinateSystem;
            }

            set
            {
                SetModified(this, "CoordinateSystem", _coordinateSystem, value);
                // The field is set before ChangeSpatialReference is called, and a null value
                // passes null to it.
                _coordinateSystem = value;
                GISFunctions.ChangeSpatialReference(ArcLayer, value != null ? _coordinateSystem.ArcObject : null);
                OnPropertyChanged("CoordinateSystem");
            }
        }

        public ImportedLayer(string filePath, GenericMap parentMap) : base(parentMap)
        {
            // Only the path is stored here; the file is not read until ArcLayer is first accessed.
            FilePath.CurrentFilePath = filePath;
        }
    }
}

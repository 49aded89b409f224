/*
 * Holds an editable minimum and maximum display scale for the layer carried by a map control, plus
 * a flag saying whether a scale range is in use. Values start from the layer's own scales and can
 * be typed in or captured from the map's current scale. Each setter also raises change notices for
 * the related properties, so bound views refresh together.
 */
using System;
using VALRENO.Common;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Carto;
using GIS.BusinessObjects;

namespace VO3.GIS
{
    public class ScaleRangeControlViewModel : ViewModelBase
    {
        IMapControl3 _mapControl;
        ILayer _layer;

        bool _hasScaleThreshold;

        uint _minScale;
        uint _maxScale;

        public ScaleRangeControlViewModel(IMapControl3 mapControl)
        {
            _mapControl = mapControl;
            // Requires CustomProperty to hold an ILayer; otherwise _layer is null and the next
            // line throws.
            _layer = mapControl.CustomProperty as ILayer;
            _minScale = Convert.ToUInt32(_layer.MinimumScale);
            _maxScale = Convert.ToUInt32(_layer.MaximumScale);

            // The flag starts true when the layer already has a non-zero bound; afterwards it is
            // never recomputed from the scales, only changed through its own setter.
            _hasScaleThreshold = (MinimumScale > 0) || (MaximumScale != 0);
        }

        public bool HasScaleThreshold
        {
            get
            {
                return _hasScaleThreshold;
            }
            set
            {
                _hasScaleThreshold = value;
                OnPropertyChanged("HasScaleThreshold");

                OnPropertyChanged("MinimumScale");
                OnPropertyChanged("MaximumScale");
            }
        }

        public uint MinimumScale
        {
            get
            {
                return _minScale;
            }
            set
            {
                _minScale = value;
                OnPropertyChanged("MinimumScale");
                OnPropertyChanged("HasScaleThreshold");
            }
        }

        public uint MaximumScale
        {
            get
            {
                return _maxScale;
            }
            set
            {
                _maxScale = value;
                OnPropertyChanged("MaximumScale");
                OnPropertyChanged("HasScaleThreshold");
            }
        }

        public void setCurrentAsMinimum()
        {
            // Convert.ToUInt32 rounds the map scale to the nearest integer with ties to even
            // (2500.5 becomes 2500), and throws OverflowException for negative or too-large
            // scales.
            MinimumScale = Convert.ToUInt32(_mapControl.MapScale);
        }

        public void setCurrentAsMaximum()
        {
            MaximumScale = Convert.ToUInt32(_mapControl.MapScale);
        }

    }
}

/*
 * Wraps an ArcGIS group layer that gathers the map layers whose ParentLayerId equals this layer's
 * Id. The group is built lazily on the first read of ArcLayer, and each child's ArcGIS layer is
 * added to it. UpdateChild works the other way round: it stamps this Id onto the map layers that
 * the group currently contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
using ESRI.ArcGIS.Carto;
using GIS.BusinessObjects;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.GIS.Layer
{
    /// <summary>
    /// Represents a layer which groups other layers of the map together
    /// </summary>
    [DataContract]
    public class GroupedLayer : GenericLayer
    {
        public override ILayer ArcLayer
        {
            get
            {
                // ParentMap must be set, since this check sits outside the try; the group is built
                // only once, and only when the scenario has GIS.
                if (ParentMap.Scenario != null && ParentMap.Scenario.HasGIS && _arcLayer == null)
                {
                    try
                    {
                        _arcLayer = new GroupLayerClass();
                        if (_arcLayer != null)
                        {
                            if (!String.IsNullOrEmpty(Name))
                                _arcLayer.Name = Name;
                            else
                                Name = _arcLayer.Name;

                            _arcLayer.Visible = Visible;
                            // ToList takes a snapshot because children may be removed from
                            // ParentMap.Layers inside the loop. A child with no ArcGIS layer is
                            // dropped from the map, unless it is a LocalLayer, which is kept but
                            // not added to the group.
                            foreach (var child in ParentMap.Layers.Where(item => item.ParentLayerId == Id).ToList())
                            {
                                if (child.ArcLayer != null)
                                {
                                    (_arcLayer as GroupLayerClass).Add(child.ArcLayer);
                                }
                                else if(!(child is LocalLayer))
                                {
                                    ParentMap.Layers.Remove(child);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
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

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupedLayer" /> class.
        /// </summary>
        /// <param name="genericMap">The generic map.</param>
        public GroupedLayer(GenericMap genericMap)
            : base(genericMap)
        {
        }

        public void UpdateChild()
        {
            try
            {
                // Reading ArcLayer first makes sure the group exists. The loop then uses the
                // stored field and maps each ArcGIS sublayer back to its map layer, skipping any
                // the map does not know.
                if (ArcLayer != null)
                {
                    for (int index = 0; index < (_arcLayer as GroupLayerClass).Count; index++)
                    {
                        var layer = ParentMap.GetLayer((_arcLayer as GroupLayerClass).get_Layer(index));
                        if (layer != null)
                        {
                            layer.ParentLayerId = Id;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
    }
}

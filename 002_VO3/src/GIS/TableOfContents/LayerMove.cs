/*
 * Moves the selected feature layer one position up or down in the map's drawing order. The
 * direction is chosen by the subtype. SetSubType turns subtype 1 into a delta of -1, which means
 * up, and any other value into +1, which means down. OnClick moves a top-level layer through the
 * map control, or a nested layer inside its group layer. The move happens only when the target
 * index stays in range.
 */
namespace VO3.GIS.TableOfContents
{
    using System;
    using System.Windows;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.SystemUI;

    using global::GIS.BusinessObjects;

    using ThirdParty.Logger;

    using VO3.Properties;

    public sealed class LayerMove : BaseCommand, ICommandSubType
    {
        #region Fields

        private IMapControl3 m_mapControl;

        /// <summary>
        /// Holds -1 or +1 once SetSubType has run. It defaults to 0 before that, and in that state
        /// Caption and Enabled treat the command as the down variant.
        /// </summary>
        private int _moveDelta;

        #endregion Fields

        #region Constructors and Destructors

        public LayerMove()
        {
        }

        #endregion Constructors and Destructors

        #region Public interface

        public override string Caption
        {
            get
            {
                if (_moveDelta == -1)
                {
                    return "Move Layer Up";
                }

                return "Move Layer Down";
            }
        }

        public override bool Enabled
        {
            get
            {
                bool enabled = false;
                var layer = (ILayer)m_mapControl.CustomProperty;
                if (layer is IFeatureLayer)
                {
                    if (_moveDelta == -1)
                    {
                        // Only top-level positions are checked: up is disabled at index 0 and down
                        // at the last index. Layers inside a group stay enabled here and rely on
                        // the range check in OnClick.
                        enabled = !ReferenceEquals(m_mapControl.get_Layer(0), layer);
                    }
                    else
                    {
                        enabled = !ReferenceEquals(m_mapControl.get_Layer(m_mapControl.LayerCount - 1), layer);
                    }
                }
                return enabled;
            }
        }

        public int GetCount()
        {
            // Two subtypes exist, up and down. The framework passes each one to SetSubType.
            return 2;
        }

        public override void OnClick()
        {
            try
            {
                var currentLayer = (ILayer)m_mapControl.CustomProperty;
                int mapIndex = GISFunctions.GetSelectedLayerIndex(m_mapControl, currentLayer);
                // When the layer is not found among the top-level layers, a result of -1, its
                // containing group is looked up and mapIndex is set to its position inside that
                // group.
                if (mapIndex == -1)
                {
                    var groupLayer = GISFunctions.GetGroupLayer(m_mapControl, currentLayer, ref mapIndex);
                    if (groupLayer != null)
                    {
                        IMapLayers2 layers = m_mapControl.Map as IMapLayers2;
                        int newIndex = mapIndex + _moveDelta;
                        // The check is against the group's own child count. For example, the first
                        // child (index 0) moved up gives -1, and nothing happens.
                        if (newIndex >= 0 && newIndex < (groupLayer as ICompositeLayer).Count)
                        {
                            layers.MoveLayerEx(groupLayer, groupLayer, currentLayer, newIndex);
                        }
                    }
                }
                else
                {
                    int index = mapIndex + _moveDelta;
                    // For example, with 3 layers, moving the last one (index 2) down gives 3,
                    // which is out of range, so the move is skipped.
                    if (index >= 0 && index < m_mapControl.LayerCount)
                    {
                        m_mapControl.MoveLayerTo(mapIndex, mapIndex + _moveDelta);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        public override void OnCreate(object hook)
        {
            m_mapControl = (IMapControl3)hook;
        }

        public void SetSubType(int SubType)
        {
            _moveDelta = SubType == 1 ? -1 : 1;
        }

        #endregion Public interface
    }
}

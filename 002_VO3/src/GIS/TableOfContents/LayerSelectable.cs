namespace VO3.GIS.TableOfContents
{
    using System;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.SystemUI;

    using ThirdParty.Logger;

    /// <summary>
    /// Two subtypes on the layer the table of contents was invoked on: 1 makes its features
    /// selectable on the map, any other value makes them not selectable. Only feature layers
    /// have the choice.
    /// </summary>
    public sealed class LayerSelectable : BaseCommand, ICommandSubType
    {
        #region Fields

        private IMapControl3 m_mapControl;

        private long m_subType;

        #endregion Fields

        #region Public interface

        public override string Caption
        {
            get
            {
                if (m_subType == 1)
                {
                    return "Layer Selectable";
                }
                return "Layer Unselectable";
            }
        }

        public int GetCount()
        {
            return 2;
        }

        public override void OnClick()
        {
            try
            {
                IFeatureLayer layer = m_mapControl.CustomProperty as IFeatureLayer;
                if (layer != null)
                {
                    layer.Selectable = (m_subType == 1);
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
            m_subType = SubType;
        }

        #endregion Public interface
    }
}

/*
 * A table-of-contents command with two subtypes that sets the visibility of the focus map's
 * top-level layers and then redraws the map's geography. OnCreate must run before OnClick, since
 * the hook helper only reaches the map once its Hook is set.
 */
namespace VO3.GIS.TableOfContents
{
    using System;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.SystemUI;

    using ThirdParty.Logger;

    /// <summary>
    /// Two subtypes on the map item of the table of contents: 1 turns every top-level layer on,
    /// any other value turns every top-level layer off.
    /// </summary>
    public sealed class LayerVisibility : BaseCommand, ICommandSubType
    {
        #region Fields

        private long m_subType;

        private IHookHelper m_hookHelper = new HookHelperClass();

        #endregion Fields

        #region Public interface

        public override string Caption
        {
            get
            {
                if (m_subType == 1)
                {
                    return "Turn All Layers On";
                }
                return "Turn All Layers Off";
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
                // Indexes run from 0 to LayerCount - 1, so a map with no layers does nothing.
                // Layers inside a group layer are not visited, only the group itself.
                for (int layercount = 0; layercount <= m_hookHelper.FocusMap.LayerCount - 1; layercount++)
                {
                    m_hookHelper.FocusMap.get_Layer(layercount).Visible = (m_subType == 1);
                }
                // Only the geography phase is redrawn, which is where layer visibility shows.
                m_hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        public override void OnCreate(object hook)
        {
            m_hookHelper.Hook = hook;
        }

        public void SetSubType(int SubType)
        {
            m_subType = SubType;
        }

        #endregion Public interface
    }
}

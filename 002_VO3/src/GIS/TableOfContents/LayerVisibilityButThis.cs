/*
 * Shows or hides every top-level layer of the focus map relative to the selected layer. Subtype 1
 * makes the selected layer the only visible one. Any other subtype hides it and shows all the
 * rest. The map control supplies the selected layer, and a hook helper bound to the same hook in
 * OnCreate supplies the focus map and the view to refresh.
 */
namespace VO3.GIS.TableOfContents
{
    using System;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.SystemUI;

    using ThirdParty.Logger;

    public sealed class LayerVisibilityButThis : BaseCommand, ICommandSubType
    {
        #region Fields

        private IMapControl3 m_mapControl;

        /// <summary>
        /// Used to determine what subtype of the command is used
        /// </summary>
        private long m_subType;

        /// <summary>
        /// Tool Helper class
        /// </summary>
        private IHookHelper m_hookHelper = new HookHelperClass();

        #endregion Fields

        #region Constructors and Destructors

        public LayerVisibilityButThis()
        {
        }

        #endregion Constructors and Destructors

        #region Public interface

        public override string Caption
        {
            get
            {
                if (m_subType == 1)
                {
                    return "Deselect all but this";
                }
                return "Select All but this";
            }
        }

        public int GetCount()
        {
            // Two subtypes are offered. The framework passes each one to SetSubType, and only the
            // value 1 is checked.
            return 2;
        }

        public override void OnClick()
        {
            var layer = (ILayer)m_mapControl.CustomProperty;
            try
            {
                // Only top-level layers are visited, so layers nested inside a group layer keep
                // their visibility. The selected layer is matched by reference.
                for (int layercount = 0; layercount <= m_hookHelper.FocusMap.LayerCount - 1; layercount++)
                {
                    var elayer = m_hookHelper.FocusMap.get_Layer(layercount);
                    if (m_subType == 1)
                    {
                        if (elayer == layer)
                        {
                            elayer.Visible = true;
                        }
                        else
                        {
                            elayer.Visible = false;
                        }
                    }
                    else
                    {
                        if (elayer == layer)
                        {
                            elayer.Visible = false;
                        }
                        else
                        {
                            elayer.Visible = true;
                        }
                    }
                }
                // A partial refresh of the geography phase redraws the layers after their
                // visibility changes.
                m_hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        public override void OnCreate(object hook)
        {
            m_mapControl = (IMapControl3)hook;
            // The hook helper must get the same hook, because OnClick reads the focus map and
            // active view from it rather than from the map control.
            m_hookHelper.Hook = hook;
        }

        public void SetSubType(int SubType)
        {
            m_subType = SubType;
        }

        #endregion Public interface
    }
}

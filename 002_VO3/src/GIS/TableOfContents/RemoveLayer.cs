/*
 * Removes the layer selected in the table of contents from the active scenario's map. The action
 * depends on which GenericLayer subtype the scenario maps it to. Enabled and OnClick both resolve
 * the layer through the scenario's GISMap. OnClick asks for confirmation first, then handles
 * local, imported and grouped layers separately. Connector layers are never removed.
 */
namespace VO3.GIS.TableOfContents
{
    using System;
    using System.Linq;
    using System.Windows;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;

    using VO3.BusinessObjects;
    using VO3.BusinessObjects.GIS.Layer;
    using VO3.Properties;

    public sealed class RemoveLayer : BaseCommand
    {
        #region Fields

        private IMapControl3 m_mapControl;

        #endregion Fields

        #region Constructors and Destructors

        public RemoveLayer()
        {
            m_caption = "Remove Layer";
        }

        #endregion Constructors and Destructors

        #region Public interface

        public override bool Enabled
        {
            get
            {
                var scenario = Scenario.ActiveScenario;
                var layer = m_mapControl.CustomProperty as ILayer;
                // When no ILayer is selected, leachLayer is null. It matches none of the type
                // checks and falls through to the final branch, which enables the command.
                var leachLayer = layer == null ? null : (VO3.BusinessObjects.GIS.GenericLayer)scenario.GISMap.GetLayer(layer);
                if (leachLayer is ConnectorLayer)
                {
                    return false;
                }

                if (leachLayer is LocalLayer)
                {
                    return false;
                }

                if (leachLayer is ImportedLayer)
                {
                    return true;
                }

                if (leachLayer is GroupedLayer)
                {
                    // A grouped layer can be removed only while it has no children. The selection
                    // is cast to GroupLayerClass to read its count.
                    if ((m_mapControl.CustomProperty as GroupLayerClass).Count == 0)
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override void OnClick()
        {
            try
            {
                // The default button is No, so pressing Enter without choosing does not remove
                // anything.
                if (MessageBox.Show(Resources.REMOVELAYER_W_REMOVELAYER, Resources.REMOVELAYER_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    var scenario = Scenario.ActiveScenario;
                    var layer = m_mapControl.CustomProperty as ILayer;
                    var leachLayer = layer == null ? null : (VO3.BusinessObjects.GIS.GenericLayer)scenario.GISMap.GetLayer(layer);
                    if (!(leachLayer is ConnectorLayer))
                    {
                        if (leachLayer is LocalLayer)
                        {
                            var glyphs = Scenario.ActiveScenario.GISMap.GetGlyphs(leachLayer as LocalLayer);
                            // The glyphs of a local layer are deleted through an undoable
                            // DeleteGlyphCommand rather than by removing the layer. If there are
                            // no glyphs, nothing is done. An error is shown only when the
                            // undo/redo stack rejects the command.
                            if (glyphs != null && glyphs.Count() > 0 && !scenario.UndoRedo.InsertUndoRedo(new DeleteGlyphCommand(scenario, glyphs, null), true))
                            {
                                MessageBox.Show(Resources.SCENARIOMAIN_E_FEATUREDELETE, Resources.SCENARIOMAIN_DELETE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            }
                        }
                        else if (leachLayer is ImportedLayer)
                        {
                            Scenario.ActiveScenario.GISMap.RemoveLayer(m_mapControl.CustomProperty as ILayer);
                        }
                        else if (leachLayer is GroupedLayer)
                        {
                            // The emptiness check is repeated here. Removal needs the group to
                            // have no children, and a non-empty group only shows an error.
                            if ((m_mapControl.CustomProperty as GroupLayerClass).Count == 0)
                            {
                                Scenario.ActiveScenario.GISMap.RemoveLayer(m_mapControl.CustomProperty as ILayer);
                            }
                            else
                            {
                                MessageBox.Show(Resources.GIS_E_REMOVEGROUPLAYER, VO3Main.MainForm.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        public override void OnCreate(object hook)
        {
            m_mapControl = (IMapControl3)hook;
        }
        #endregion Public interface
    }
}

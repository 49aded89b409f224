/*
 * Moves a map feature between two geometries as an undoable command. The glyph takes the new shape
 * as soon as the command is built. Execute and UnExecute write the new or old shape to both the
 * glyph and its feature, store the feature, update linked connectors and redraw both areas, with a
 * generic map flag raised around each write. Consecutive moves under a second apart report that
 * they can merge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VALRENO;
using VALRENO.Common;
using VO3.MetaDrawHelper;
using System.Net.Mail;
using GIS.BusinessObjects;
using VO3.BusinessObjects;
using System.Net.NetworkInformation;
using ThirdParty.Logger;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;

namespace VO3.BusinessObjects {
  /// <summary>
  /// Moves a feature on the GIS map
  /// </summary>
  [Serializable]
  public class GISMoveCommand : VALRENOCommand {

    private Scenario _scenario;
    private Glyph _glyph;
    private IGeometry _oldGeometry;
    private IGeometry _newGeometry;

    public GISMoveCommand(Glyph glyph, IGeometry oldGeometry, IGeometry newGeometry, Scenario scenario) {
      _name = "Move Feature";
      _scenario = scenario;
      _glyph = glyph;
      _oldGeometry = oldGeometry;
      _newGeometry = newGeometry;
      _glyph.Geometry = newGeometry;

    }
    public override bool Execute() {
      var result = false;
      try {
        GIS.GenericMap.IsAddOrMoveFeature = true;
        var feature = _scenario.GISMap.GetFeature(_glyph);
        // When the glyph has no feature nothing changes, yet Execute still returns true.
        if (feature != null) {
          _glyph.Geometry = _newGeometry;
          feature.Shape = _newGeometry;
          feature.Store();
          _scenario.GISMap.UpdateCommandAndConnector(_glyph);
          // Refreshing both the old and the new envelope redraws the area the feature left as well
          // as the area it moved into.
          _scenario.GISMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, _oldGeometry.Envelope);
          _scenario.GISMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, _newGeometry.Envelope);
        }
        GIS.GenericMap.IsAddOrMoveFeature = false;
        result = true;
      } catch (Exception ex) {
        Logger.Log.Debug(ex);
      }
      return result;
    }

    public override void UnExecute() {
      try {
        GIS.GenericMap.IsAddOrMoveFeature = true;
        var feature = _scenario.GISMap.GetFeature(_glyph);
        if (feature != null) {
          _glyph.Geometry = _oldGeometry;
          feature.Shape = _oldGeometry;
          feature.Store();
          _scenario.GISMap.UpdateCommandAndConnector(_glyph);
          _scenario.GISMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, _oldGeometry.Envelope);
          _scenario.GISMap.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography | esriViewDrawPhase.esriViewGeoSelection, null, _newGeometry.Envelope);
        }
        GIS.GenericMap.IsAddOrMoveFeature = false;
      } catch (Exception ex) {
        Logger.Log.Debug(ex);
      }
    }

    /// <summary>
    /// Returns true only when the previous command is also a feature move issued less than a second
    /// ago; a move 0.4 s after the last reports true, one 1.0 s after reports false.
    /// </summary>
    public override bool MergeWithLastCommand(VALRENOCommand lastCommand, DateTime _lastCommandTime) {
      var result = false;
      if (lastCommand is GISMoveCommand) {
        if (DateTime.Now.Subtract(_lastCommandTime).TotalSeconds < 1) {
          result = true;
        }
      }
      return result;
    }
  }
}

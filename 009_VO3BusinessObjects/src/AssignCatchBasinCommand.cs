/*
 * Links a set of catch basins to one node as an undoable command. The constructor saves the node's
 * inlet count, Execute links each basin to the node and sets the count, and UnExecute deletes
 * those links and restores the saved count. Both directions reindex the scenario's quad tree and
 * log any exception instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VALRENO;
using VALRENO.Common;
using VO3.MetaDrawHelper;
using System.Net.Mail;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.BusinessObjects;

namespace VO3.BusinessObjects {
  /// <summary> assigns catch basins to a node
  /// </summary>
  [Serializable]
  public class AssignCatchBasinCommand : VALRENOCommand {

    #region fields
    private Scenario _scenario;
    private List<CatchBasin> _catchBasins;
    private Node _node;
    private int _originalNodeInletCount;
    #endregion

    #region constructor
    public AssignCatchBasinCommand(Scenario scenario, List<CatchBasin> catchBasins, Node node) {
      try {
        _scenario = scenario;
        _catchBasins = catchBasins;
        _node = node;
        // Saved before any change so UnExecute can put it back: a node with 2 inlets that gets 3
        // basins shows 3 after Execute and 2 again after undo.
        _originalNodeInletCount = _node.Inlet;
      } catch (Exception ex) {
        Logger.Log.Debug(ex);
      }
    }
    #endregion

    #region methods
    //links the catch basins to the node
    public override bool Execute() {
      var result = false;
      try {
        foreach (var catchBasin in _catchBasins) { 
          catchBasin.AddLink(_node, false);
        }
        // The count is replaced by the number of basins, not added to the earlier value.
        _node.Inlet = _catchBasins.Count;
        _scenario.VisualItemSource.ReIndexQuadTree();
        result = true;
      } catch (Exception ex) {
        Logger.Log.Debug(ex);
      }
      return result;
    }

    //removes the links and restores the node's inlet count
    public override void UnExecute() {
      try {
        foreach (var catchBasin in _catchBasins) { 
          catchBasin.DeleteLink(_node);
        }
        _node.Inlet = _originalNodeInletCount;
        _scenario.VisualItemSource.ReIndexQuadTree();
      } catch (Exception ex) { Logger.Log.Debug(ex); }
    }
    #endregion
  }
}

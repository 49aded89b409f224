/*
 * Builds depth-based capture rating curves for the outlets of a SWMM scenario, and lets the user
 * edit the list shown in each tab through the add and remove buttons and a property grid. On
 * Generate, it can first delete the scenario's system-created curves. Then, for each outlet that
 * has no curve, it takes the outlet's first parent node. It gathers the catch basins that feed
 * that node and picks a conduit: an upstream one, or else the first downstream one. Each basin's
 * curve comes from the scenario, looked up by grate type, multiplier and either slope or sag.
 * Blockage and the ICD limit are applied, the basin curves are summed row by row, and the total
 * curve is attached to the outlet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VALRENO;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.Properties;
using ThirdParty.Logger;

namespace VO3.Windows.SWMM
{
  /// <summary>
  /// Interaction logic for GenerateCaptureCurves.xaml
  /// </summary>
  public partial class GenerateCaptureCurves : Window
  {
    public ScenarioSWMM Scenario { get; set; }
    /// <summary>
    /// Used when no conduit with both end nodes is found next to the outlet's node.
    /// </summary>
    public double DefaultSlope { get; set; }

    public GenerateCaptureCurves(ScenarioSWMM scenario)
    {
      this.Scenario = scenario;
      this.DefaultSlope = 0.01;
      InitializeComponent();
    }

    private void bnAdd_Click(object sender, RoutedEventArgs e)
    {
      ListView view = _tabControl.SelectedContent as ListView;
      VALRENO.Functions.AddCollectionData(view.ItemsSource as IList, false);

      // Selects the last row and scrolls to it, so that row is brought into view after the add.
      view.SelectedIndex = view.Items.Count - 1;
      view.ScrollIntoView(view.SelectedItem);
    }

    private void bnRemove_Click(object sender, RoutedEventArgs e)
    {
      ListView view = _tabControl.SelectedContent as ListView;
      if (view.SelectedItem != null)
      {
        IList itemSource = view.ItemsSource as IList;
        // Copies the selected items into an array before removing them, so that removal from the
        // source does not change the selection while it is being walked.
        object[] itemToBeRemoved = CollectionEdit.CreateArray(view.SelectedItems);
        VALRENO.Functions.RemoveCollectionData(itemSource, itemToBeRemoved);
      }
    }

    private void bnGenerate_Click(object sender, RoutedEventArgs e)
    {
      List<CatchBasin> liCatch = new List<CatchBasin>();
      int numberOfCurves = 0;
      Conduit cond = null;

      try
      {
        MessageBoxResult question = MessageBox.Show(Properties.Resources.GENERATECAPTURECURVES_Q_REMOVEEXISTING,
            Properties.Resources.GENERATECAPTURECURVES_TITLE,
            MessageBoxButton.YesNoCancel,
            MessageBoxImage.Warning, MessageBoxResult.Yes);

        // Cancel does nothing at all. No keeps the existing system-created curves but still
        // generates curves for outlets that have none.
        if (question != MessageBoxResult.Cancel)
        {
          // ToArray takes a snapshot, so curves can be removed from Scenario.RatingCurves while
          // the loop runs.
          if (question == MessageBoxResult.Yes)
          {
            // remove those under "System created".
            foreach (RatingCurve superCurve in Scenario.RatingCurves.ToArray())
            {
              if (superCurve.IsSystemCreated == true)
              {
                Scenario.RatingCurves.Remove(superCurve);
              }
            }
          }

          // search through the outlets for the ratingCurve
          foreach (Outlet outlet in Scenario.Glyphs.OfType<Outlet>())
          {
            // Reset for each outlet so the basins and conduit found for the previous outlet are
            // not reused.
            liCatch.Clear();
            cond = null;

            // get the node
            Node node = outlet.ParentGlyphs.Count > 0 ? outlet.ParentGlyphs[0] as Node : null;

            if (node != null)
            {
              // all catchbasins
              foreach (Glyph bu in node.ParentGlyphs)
              {
                // If a node has several conduit parents, the last one in ParentGlyphs is kept.
                if (bu is CatchBasin)
                  liCatch.Add(bu as CatchBasin);
                else if (bu is Conduit)
                  cond = bu as Conduit;
              }

              if (cond == null)
              {
                if (node.ChildGlyphs.Count > 0 && node.ChildGlyphs[0] is Conduit) // check downstream
                  cond = node.ChildGlyphs[0] as Conduit;
              }
            }

            //generate outlet ratingCurve
            if (outlet != null && outlet.RatingCurve == null)
            {
              RatingCurve curve = new RatingCurve();
              // isSagType is null when the outlet has no parent node; liCatch is then empty, so
              // the curve gets no entries and is not added.
              bool? isSagType = node != null ? node.IsSag == 1 : (bool?)null;
              curve.Name = outlet.Name + (isSagType == true ? " - Sag" : string.Empty);
              curve.IsSystemCreated = true;

              double slope = DefaultSlope;
              // The conduit Slope is divided by 100, so a Slope of -2.5 gives 0.025.
              if (cond != null && cond.FromNode != null && cond.ToNode != null)
                slope = Math.Abs(cond.Slope / 100);

              foreach (CatchBasin cb in liCatch)
              {
                ObservableCollection<RatingCurveEntry> collection = isSagType == true ? Scenario.GetSagRatingCurve(cb.GrateType, cb.Multiplier) : Scenario.GetRatingCurve(cb.GrateType, cb.Multiplier, Convert.ToDecimal(slope));
                // determine the ICD
                if (cb.ICDEnabled == 1 || cb.Blockage > 0)
                {
                  foreach (RatingCurveEntry ce in collection)
                  {
                    // Blockage scales the outflow by the open percentage, then the result is
                    // capped at ICDFlow when the ICD is enabled. For example, outflow 0.20 with 25
                    // blockage gives 0.15, and an ICDFlow of 0.10 then caps it at 0.10.
                    // Double.MaxValue makes the cap a no-op when the ICD is off.
                    ce.Outflow = Math.Min(cb.ICDEnabled == 1 ? cb.ICDFlow : Double.MaxValue, ce.Outflow * (100 - (double)cb.Blockage) / 100D);
                  }
                }

                // The first basin's table becomes the curve's table, and each later basin's
                // outflows are added to it entry by entry, by index, over that first table's
                // length.
                if (curve.Collection.Count == 0)
                  curve.Collection = collection;
                else
                {
                  // superimpose with the previous collection
                  for (int i = 0; i < curve.Collection.Count; i++)
                  {
                    curve.Collection[i].Outflow += collection[i].Outflow;
                  }
                }
              }

              // add curve    
              if (curve.Collection.Count > 0)
              {
                // Only outlets with at least one catch basin reach this point, and they are
                // switched to the tabular depth method.
                Scenario.AddCurves(curve);
                outlet.RatingCurve = curve;
                outlet.RatingCurveMethod = RatingCurveMethod.TABULAR_DEPTH;
                numberOfCurves++;
              }
            }
          }

          MessageBox.Show(string.Format(Properties.Resources.GENERATECAPTURECURVES_SUCCESSFUL, numberOfCurves),
            Properties.Resources.GENERATECAPTURECURVES_TITLE,
            MessageBoxButton.OK,
            MessageBoxImage.None, MessageBoxResult.OK);

          // Setting DialogResult closes the dialog with a true result. The catch path leaves the
          // dialog open, and any curves added before the exception stay in the scenario.
          this.DialogResult = true;
        }
      }
      catch (Exception ex)
      {
        Logger.Log.Debug(ex);
        MessageBox.Show(ex.Message, Properties.Resources.GENERATECAPTURECURVES_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Switching tabs refreshes the property grid from the newly shown list's selection.
      if ((sender as TabControl).SelectedItem != null)
        this.UpdateSelection((((sender as TabControl).SelectedItem as TabItem).Content as ListView));
    }

    private void UpdateSelection(ListView listView)
    {
      // A multi-selection is edited together in the grid, and an empty selection clears the grid.
      if (listView.SelectedItem != null)
        _propertyGrid.SelectedObjects = CollectionEdit.CreateArray(listView.SelectedItems);
      else
        _propertyGrid.SelectedObject = null;

      listView.ScrollIntoView(listView.SelectedItem);
    }
  }
}

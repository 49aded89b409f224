/*
 * Shows one or more WinForms DataGridViews as tabs of a WPF TabControl and links grid selection to
 * the current scenario's map. Each grid is put in a WindowsFormsHost inside its own TabItem. The
 * constructor builds the tabs and hooks Loaded and Unloaded. Loaded subscribes to tab switching
 * and to each grid's selection and double-click events, and Unloaded removes them again. Selecting
 * rows or cells selects the matching glyphs or layer features and redraws the map. Double-clicking
 * zooms the map to the selected rows' features.
 */
using System;

namespace VO3.GIS.ArcDataBinding
{
    public class DataTableViewer : System.Windows.Controls.ContentControl
    {
        #region Fields

        /// <summary>
        /// Set by the Loaded handler and cleared by Unloaded, so a second Loaded without an
        /// Unloaded in between does not subscribe the handlers twice.
        /// </summary>
        bool _isLoaded;
        /// <summary>
        /// Kept so the Loaded and Unloaded handlers attach to and detach from the same grids that
        /// were placed in tabs.
        /// </summary>
        System.Collections.Generic.IEnumerable<System.Windows.Forms.DataGridView> _gridViews;
        /// <summary>
        /// Created by ViewInTabControl and used as this control's Content; Unloaded detaches tab
        /// switching through this field.
        /// </summary>
        System.Windows.Controls.TabControl _tabControl;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// The tabs are built at once, but grid events are wired only when the tab control raises
        /// Loaded.
        /// </summary>
        public DataTableViewer(System.Collections.Generic.IEnumerable<System.Windows.Forms.DataGridView> gridViews)
        {
            _gridViews = gridViews;
            ViewInTabControl(_gridViews);
        }

        /// <summary>
        /// Wraps the single grid in a one-element array, giving a viewer with one tab.
        /// </summary>
        public DataTableViewer(System.Windows.Forms.DataGridView gridView)
            : this(new System.Windows.Forms.DataGridView[] { gridView })
        {

        }

        #endregion Constructors 

        #region Event handlers

        private void tabControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                (sender as System.Windows.Controls.TabControl).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(tabControl_SelectionChanged);

                foreach (var gridView in _gridViews)
                {
                    gridView.SelectionChanged += new System.EventHandler(DataGridView_SelectionChanged);
                    gridView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(DataGridView_MouseDoubleClick);
                }

                _isLoaded = true;
            }
        }

        private void tabControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removing a newly created delegate works because delegates compare equal when their
            // target and method match those of the one that was added.
            _tabControl.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(tabControl_SelectionChanged);

            foreach (var gridView in _gridViews)
            {
                gridView.SelectionChanged -= new System.EventHandler(DataGridView_SelectionChanged);
                gridView.MouseDoubleClick -= new System.Windows.Forms.MouseEventHandler(DataGridView_MouseDoubleClick);
            }

            _isLoaded = false;
        }

        private void tabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // AddedItems holds the newly selected tab; when it is empty, nothing was selected and
            // nothing is cleared.
            if (e.AddedItems.Count > 0)
            {
                // Each tab's content is the WindowsFormsHost holding a DataGridView, as
                // ViewInTabControl builds it. The newly shown grid is cleared so it starts without
                // a selection.
                var host = ((e.AddedItems[0] as System.Windows.Controls.TabItem).Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.DataGridView;
                host.ClearSelection();
            }
        }

        /// <summary>
        /// Static, so it reads all map state from VO3MainViewModel.Singleton.CurrentScenario rather
        /// than from this instance.
        /// </summary>
        private static void DataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.DataGridView gridView = sender as System.Windows.Forms.DataGridView;

                if (gridView != null)
                {
                    VO3.BusinessObjects.Scenario scenario = VO3MainViewModel.Singleton.CurrentScenario;

                    // Both the glyph selection and the map feature selection are cleared first, so
                    // the map ends up showing only what the grid now has selected.
                    scenario.ClearSelectedGlyphs();
                    scenario.GISMap.ClearFeatureSelection();

                    if (gridView.SelectedRows.Count > 0)
                    {
                        foreach (System.Windows.Forms.DataGridViewRow row in gridView.SelectedRows)
                        {
                            ESRI.ArcGIS.Geodatabase.IFeature feature = row.DataBoundItem as ESRI.ArcGIS.Geodatabase.IFeature;
                            BusinessObjects.Glyph glyph = null;

                            // A feature that has a glyph is selected through the glyph. Any other
                            // feature is added by OID to the selection set of the grid's Tag,
                            // which ConvertToDataGridView sets to the feature layer.
                            if ((glyph = scenario.GISMap.GetGlyph(feature)) != null)
                                glyph.IsSelected = true;
                            else
                                (gridView.Tag as ESRI.ArcGIS.Carto.IFeatureSelection).SelectionSet.Add(feature.OID);
                        }
                    }
                    else if (gridView.SelectedCells.Count > 0)
                    {
                        // Each selected cell leads back to its row's bound feature, so a row with
                        // three selected cells is handled three times.
                        foreach (System.Windows.Forms.DataGridViewCell cell in gridView.SelectedCells)
                        {
                            ESRI.ArcGIS.Geodatabase.IFeature feature = gridView.Rows[cell.RowIndex].DataBoundItem as ESRI.ArcGIS.Geodatabase.IFeature;
                            BusinessObjects.Glyph glyph = null;

                            if ((glyph = scenario.GISMap.GetGlyph(feature)) != null)
                                glyph.IsSelected = true;
                            else
                                (gridView.Tag as ESRI.ArcGIS.Carto.IFeatureSelection).SelectionSet.Add(feature.OID);
                        }
                    }

                    // Redraws the geography and selection phases; the null envelope asks for the
                    // whole visible extent.
                    scenario.GISMap.ActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGeography | ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGeoSelection, null,
                        (ESRI.ArcGIS.Geometry.IEnvelope)null);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at debug level and swallowed, so a failing selection does not
                // escape the WinForms event.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private static void DataGridView_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                VO3.BusinessObjects.Scenario scenario = VO3MainViewModel.Singleton.CurrentScenario;
                System.Windows.Forms.DataGridView gridView = (System.Windows.Forms.DataGridView)sender;

                var features = new System.Collections.Generic.List<ESRI.ArcGIS.Geodatabase.IFeature>();

                // Only fully selected rows contribute features; with no selected row, an empty
                // list is passed to ZoomToFeature.
                if (gridView.SelectedRows.Count > 0)
                {
                    foreach (System.Windows.Forms.DataGridViewRow row in gridView.SelectedRows)
                    {
                        ESRI.ArcGIS.Geodatabase.IFeature feature = row.DataBoundItem as ESRI.ArcGIS.Geodatabase.IFeature;
                        features.Add(feature);
                    }
                }

                scenario.GISMap.ZoomToFeature(features);
                scenario.GISMap.Refresh(false);
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        #endregion Event handlers

        #region Private functions

        /// <summary>
        /// Adds one TabItem per non-null grid, with the grid's Name as its header. The hosted grids
        /// are shown in the order of the sequence.
        /// </summary>
        private void ViewInTabControl(System.Collections.Generic.IEnumerable<System.Windows.Forms.DataGridView> gridViews)
        {
            _tabControl = new System.Windows.Controls.TabControl();

            foreach (var gridView in gridViews)
            {
                if (gridView != null)
                {
                    System.Windows.Controls.TabItem item = new System.Windows.Controls.TabItem();
                    item.Header = gridView.Name;

                    System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
                    host.Child = gridView;

                    item.Content = host;
                    _tabControl.Items.Add(item);
                }
            }

            // The event wiring is deferred to these handlers, so grids are subscribed only while
            // the tab control is loaded.
            _tabControl.Unloaded += new System.Windows.RoutedEventHandler(tabControl_Unloaded);
            _tabControl.Loaded += new System.Windows.RoutedEventHandler(tabControl_Loaded);

            Content = _tabControl;
        }

        #endregion Private functions
    }
}

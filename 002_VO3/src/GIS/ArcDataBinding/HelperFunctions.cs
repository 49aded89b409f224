/*
 * Builds a WinForms DataGridView that shows a feature layer's table. The grid is bound through a
 * BindingSource to a TableWrapper over the layer and the optional feature list. The grid's Name
 * becomes the tab header in DataTableViewer, and its Tag keeps the layer for map selection.
 */
using System;

namespace VO3.GIS.ArcDataBinding
{
    public class HelperFunctions
    {
        public static System.Windows.Forms.DataGridView ConvertToDataGridView(
            ESRI.ArcGIS.Carto.IFeatureLayer layer,
            System.Collections.Generic.List<ESRI.ArcGIS.Geodatabase.IFeature> features = null)
        {
            System.Windows.Forms.DataGridView gridView = null;

            System.Windows.Forms.BindingSource bindingSource = new System.Windows.Forms.BindingSource();

            try
            {
                TableWrapper wrapper = new TableWrapper(layer as ESRI.ArcGIS.Geodatabase.ITable, features);
                bindingSource.DataSource = wrapper;

                gridView = new System.Windows.Forms.DataGridView();
                gridView.Name = layer.Name;
                gridView.DataSource = bindingSource;
                // DataTableViewer casts this Tag to IFeatureSelection when it adds feature OIDs to
                // the selection.
                gridView.Tag = layer;
                gridView.AllowUserToDeleteRows = true;
                // Row selection fills SelectedRows, the branch DataTableViewer checks first.
                gridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;

                // DoubleBuffered is non-public on DataGridView, so it is set through reflection to
                // reduce flicker while drawing.
                gridView.GetType().GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(gridView, true, null);
            }
            catch (Exception ex)
            {
                // If the wrapper throws, null is returned; if a later step throws, the partly
                // configured grid is returned.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return gridView;
        }
    }
}

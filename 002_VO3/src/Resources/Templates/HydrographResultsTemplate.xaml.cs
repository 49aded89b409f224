/*
 * Code-behind for a resource dictionary template: when its DataGrid initializes, the grid's
 * HydrographResultsViewModel fills it through PopulateDataGrid, passing the grid itself and true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VO3.Templates
{
    /// <summary>
    /// This class is event code behind the HydrographResultsTemplate
    /// </summary>
    public partial class HydrographResultsTemplate : ResourceDictionary
    {
        public HydrographResultsTemplate()
        {
            InitializeComponent();
        }

        private void DataGrid_Initialized(object sender, EventArgs e)
        {
            ((sender as DataGrid).DataContext as HydrographResultsViewModel).PopulateDataGrid(sender as DataGrid, true);
        }
    }
}

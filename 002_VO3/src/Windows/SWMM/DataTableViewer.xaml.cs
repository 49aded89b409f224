using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Shows result tables read only, one tab per table, headed by the table's name.
    /// </summary>
    public partial class DataTableViewer : Window
    {
        public DataTableViewer(string title, IEnumerable<DataTable> tables)
        {
            InitializeComponent();
            Title = title;
            foreach (DataTable table in tables)
            {
                var grid = new DataGrid { IsReadOnly = true, AutoGenerateColumns = true, ItemsSource = table.DefaultView };
                _tabControl.Items.Add(new TabItem { Header = table.TableName, Content = grid });
            }
        }
    }
}

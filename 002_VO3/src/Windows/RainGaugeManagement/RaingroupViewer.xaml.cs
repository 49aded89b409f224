/*
 * Window that shows a rain group through data binding and preselects its first storm when it has
 * any.
 */
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    ///     Interaction logic for RaingroupViewer.xaml
    /// </summary>
    public partial class RainGroupViewer : Window
    {
        public RainGroupViewer(RainGroup raingroup)
        {
            InitializeComponent();
            DataContext = raingroup;
            // Any exception while preselecting is swallowed, so the window still opens.
            try
            {
                if (raingroup.Storms.Count > 0)
                {
                    this._stormList.SelectedIndex = 0;
                }
            }
            catch { }
        }
    }
}

/*
 * Builds a window whose only content is a tab control with one tab per water-balance summary type.
 * Each tab holds a WaterBalanceControl for the given run, glyph and type. A null glyph titles the
 * window for the whole watershed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Interfaces;
using VO3.Controls;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for WaterBalanceViewer.xaml
    /// </summary>
    public partial class WaterBalanceViewer : Window
    {
        public WaterBalanceViewer(IRun run, Glyph glyph)
        {
            InitializeComponent();

            if (glyph != null)
            {
                this.Title = "Water Balance - " + glyph.Name;
            }
            else
            {
                this.Title = "Water Balance - Watershed";
            }
            TabControl tabControl = new TabControl();
            // One tab per summary type; relies on every value from Year to Season being
            // contiguous in the enum.
            for (int iDataModelType = Convert.ToInt32(WaterBalanceSummaryType.Year); iDataModelType <= Convert.ToInt32(WaterBalanceSummaryType.Season); iDataModelType++)
            {
                WaterBalanceSummaryType type = (WaterBalanceSummaryType)iDataModelType;
                TabItem item = new TabItem();
                // The header is the enum member's name. For example, the Year tab is headed Year.
                item.Header = type.ToString();
                WaterBalanceControl tempControl = new WaterBalanceControl(run, glyph, type);
                item.Content = tempControl;
                tabControl.Items.Add(item);
            }
            // Replacing Content after InitializeComponent discards whatever the XAML had placed in
            // the window.
            this.Content = tabControl;
        }
    }
}

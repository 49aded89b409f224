/*
 * Shows the outflow series of one or more simulation summaries in a read-only Windows Forms grid
 * hosted in a WPF window, and exports that grid to a fixed-width .flo text file. The view model
 * builds the DataTable and one header package per column, and InitializeDataGridView binds the
 * table and styles each column from its package. Opened with a list of summaries, the grid is
 * built at once and the run selector is hidden. Opened with a scenario, the selector lists the
 * runs that have data, and each selection change rebuilds the view model and grid from the
 * selected glyphs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using VO3;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo;
using VO3.Properties;
using ThirdParty.Logger;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using WindowsForms = System.Windows.Forms;
using DataGridView = System.Windows.Forms.DataGridView;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for HydrographFlowData.xaml
    /// </summary>
    public partial class HydrographFlowData : Window
    {
        /// <summary>
        /// Replaced on every accepted run selection; the scenario constructor does not assign it
        /// itself, which is why Window_Closed checks it for null.
        /// </summary>
        private HydrographFlowDataViewModel _viewModel;

        public HydrographFlowData(IEnumerable<SimulationSummary> simulationSummary)
        {
            _viewModel = new HydrographFlowDataViewModel(simulationSummary);
            DataContext = _viewModel;
            // DataContext is set before InitializeComponent so bindings resolve on first load, and
            // grid styling comes after it because the _dgvOutflow field is only assigned once the
            // component tree is built.
            InitializeComponent();
            InitializeDataGridView();

            //Page parameters for single glyph from Flowtable
            _tbRun.Visibility = Visibility.Collapsed;
            _cbRun.Visibility = Visibility.Collapsed;
        }

        public HydrographFlowData(Scenario scenario)
        {
            InitializeComponent();

            // Only runs that report data are offered; the scenario's current run is preselected,
            // or else the first run with data (null when the list is empty).
            var scenarioRuns = scenario.ScenarioRuns.OfType<RunGroup>().Where(item => item.HasData()).ToList();
            _cbRun.ItemsSource = scenarioRuns;
            _cbRun.SelectedItem = scenario.Run ?? scenarioRuns.FirstOrDefault();
        }

        private void InitializeDataGridView()
        {
            // Cycles 0–3 across columns so both columns of a glyph share one background and
            // consecutive glyphs alternate: columns 0–1 get the first colour, 2–3 the second, 4–5
            // the first again.
            var iColor = 0;
            var colorConverter = new ColorConverter();

            _dgvOutflow.DataSource = _viewModel.OutflowDataTable;
            _dgvOutflow.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _dgvOutflow.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomLeft;
            _dgvOutflow.ColumnHeadersHeight = 50;
            _dgvOutflow.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            _dgvOutflow.ReadOnly = true;
            // DoubleBuffered is protected on Control, so it is set through reflection to reduce
            // flicker when large tables repaint.
            _dgvOutflow.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_dgvOutflow, true, null);

            foreach (var columnPackage in _viewModel.DataGridViewColumnPackages)
            {
                var column = _dgvOutflow.Columns[columnPackage.ColumnIndex];
                column.MinimumWidth = 120;
                // Date columns (Qualhymo time stamps) get a fixed date-time pattern; every other
                // column, including numeric time steps, uses the precision-based format such as
                // F2.
                column.DefaultCellStyle.Format = column.ValueType == typeof (DateTime)
                                                     ? "yyyy-MM-dd HH:mm:ss"
                                                     : _viewModel.OutFlowStringFormat;
                column.DefaultCellStyle.BackColor = (Color) colorConverter.ConvertFromString(iColor < 2 ? "#90D8FF" : "#AEE3FF");
                // Even indexes are the time column of each pair, so the glyph label appears once
                // per pair, followed by two line breaks to fill the 50-pixel header; label G1
                // gives G1, a blank line, then Time Step [hr], while the next column shows only
                // its flow header.
                column.HeaderText = (columnPackage.ColumnIndex%2 == 0 ? columnPackage.GlyphLabel + Environment.NewLine + Environment.NewLine : "") + columnPackage.ColumnHeader;
                iColor = ++iColor%4;
            }
        }

        #region Event Handlers

        private void cbRun_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections that are not a RunGroupOtthymo leave the current grid unchanged.
            var runGroupOtthymo = _cbRun.SelectedItem as RunGroupOtthymo;
            if (runGroupOtthymo == null)
                return;

            // Only summaries whose glyph exists and is selected are tabulated, so the grid follows
            // the glyph selection of the chosen run.
            _viewModel =
                new HydrographFlowDataViewModel(runGroupOtthymo.SimulationSummary.Where(
                    item => item.Glyph != null && item.Glyph.IsSelected));
            DataContext = _viewModel;
            InitializeDataGridView();
        }

        #endregion

        #region Button clicks

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the table drops the row data the grid was bound to, and disposing the host
            // and grid releases their Windows Forms resources.
            _windowHost.Child = null;
            _windowHost.Dispose();
            if (_viewModel != null)
                _viewModel.OutflowDataTable.Clear();
            _dgvOutflow.DataSource = null;
            _dgvOutflow.Dispose();
            GC.Collect();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog {Filter = @"All Files (*.FLO)|*.flo", OverwritePrompt = true};
            try
            {
                if (saveFileDialog.ShowDialog() == WindowsForms.DialogResult.OK)
                {
                    // CreateText truncates an existing file; the dialog has already asked for
                    // overwrite confirmation.
                    using (var textWriter = System.IO.File.CreateText(saveFileDialog.FileName))
                    {
                        // One text line per table row, with each cell in a 14-character field
                        // between spaces. Dates are left-aligned and numbers right-aligned in
                        // OutFlowStringFormat, so 3.14159 with F3 becomes 3.142 padded on the
                        // left. Empty cells past the end of a shorter series are written as blanks
                        // so the columns stay aligned.
                        foreach (DataRow flowDataRow in _viewModel.OutflowDataTable.Rows)
                        {
                            foreach (DataColumn column in _viewModel.OutflowDataTable.Columns)
                            {
                                if (column.DataType == typeof (DateTime))
                                    textWriter.Write(String.Format(" {0,-14} ", flowDataRow[column] is DBNull ? "" : ((DateTime) flowDataRow[column]).ToString("yyyy-MM-dd HH:mm:ss")));
                                else
                                    textWriter.Write(String.Format(" {0,14} ", flowDataRow[column] is DBNull ? "" : ((double) flowDataRow[column]).ToString(_viewModel.OutFlowStringFormat)));
                            }
                            textWriter.Write(Environment.NewLine);
                        }
                    }

                    MessageBox.Show(Application.Current.MainWindow, Properties.Resources.VO3_EXPORTSUCCESSFUL, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the dialog, in file creation or in formatting is shown to the
                // user and logged rather than propagated; a partly written file can remain.
                MessageBox.Show(Application.Current.MainWindow, Properties.Resources.VO3_E_EXPORT, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

                Logger.Log.Debug(ex);
            }
        }

        #endregion
    }
}

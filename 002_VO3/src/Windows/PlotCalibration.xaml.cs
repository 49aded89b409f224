/*
 * Lets the user build calibration configurations for one scenario and plot them. Double-clicking a
 * row of observed data appends a new CalibrationConfig made from that row to the scenario's
 * CalibrationConfig list. Each config's Show Graph button carries the config in its Tag; a config
 * that reports no error opens a modal graph window whose type depends on the project type, and one
 * with an error shows a warning quoting that error instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects;
using VO3.Windows.SWMM;
using ThirdParty.Logger;
using VO3.BusinessObjects.Data;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for PlotCalibration.xaml
    /// </summary>
    public partial class PlotCalibrationSetup : Window
    {
        #region Private Attributes
        /// <summary>
        /// This instance is replaced in the constructor by one tied to the given scenario.
        /// </summary>
        PlotCalibrationDataViewModel _viewModel = new PlotCalibrationDataViewModel();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// コンストラクタ
        /// </summary>
        public PlotCalibrationSetup(Scenario scenario)
        {
            // The view model is in place before InitializeComponent, so bindings resolve against
            // the given scenario from the start.
            this._viewModel = new PlotCalibrationDataViewModel {Scenario = scenario};            
            this.DataContext = this._viewModel;
            this.InitializeComponent();
        }
        #endregion

        #region ShowGraphButton_Click
        /// <summary>
        /// ShowGraphButton_Click
        /// 観測データのShowGraph
        /// </summary>
        private void ShowGraphButton_Click(object sender, RoutedEventArgs e)
        {            
            CalibrationConfig _config;
            string errorMsg = string.Empty;

             //Config取得
            _config = (sender as Button).Tag as CalibrationConfig;

            // A Tag that is not a CalibrationConfig makes the click do nothing.
            if (_config != null)
            {
                errorMsg = _config.Error;
                if (string.IsNullOrEmpty(errorMsg))
                {
                    //Graphを表示
                    Window plotcalibrationgraph = null;
                    // Continuous Otthymo projects get their own graph window; every other project
                    // type uses the general one.
                    if (Project.ActiveProject.Type == ProjectType.ContinuousOtthymo)
                    {
                        plotcalibrationgraph = new PlotCalibrationGraphCOtthymo(this._viewModel.Scenario, _config);
                    }
                    else
                    {
                        plotcalibrationgraph = new PlotCalibrationGraph(this._viewModel.Scenario, _config);
                    }
                    // Owned by this window and shown modally, so this window waits until the graph
                    // is closed.
                    plotcalibrationgraph.Owner = this;
                    plotcalibrationgraph.ShowDialog();
                }
                else
                {
                    MessageBox.Show(
                        string.Format(Properties.Resources.VO3_E_FIXERRORS, errorMsg),
                        Properties.Resources.VO3_TITLE_WARNING,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }
        #endregion

        #region ObservedFlowData_MouseDoubleClick
        /// <summary>
        /// ObservedFlowData_MouseDoubleClick
        /// 観測ファイル(EXCEL)でDoubleClick
        /// </summary>
        private void ObservedFlowData_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //対象
            CalibrationData _calibrationdata = (sender as ThirdParty.Controls.VALRENODataGrid).SelectedItem as CalibrationData;

            // Nothing is added when the grid has no selected CalibrationData row.
            if (_calibrationdata == null) return;
            
            //1行
            this._viewModel.Scenario.CalibrationConfig.Add(new CalibrationConfig(_calibrationdata));                         
        }
        #endregion
    }
}

/*
 * Plots an IDFGroup's curves as line series, one per curve, with intensity over duration and a
 * title built from the return period. Series are colored on a green-to-red scale by return period.
 * DataContextChanged moves the collection and property subscriptions from the old group to the new
 * one. Collection adds and removes then add or drop single series, while a ReturnPeriod change
 * rebuilds the whole chart. Series are found again only through their converted title, so
 * AddCurve, RemoveCurve and UpdateCurveColor all depend on ReturnPeriodConverter converting both
 * ways. The data-pair grid gets its own paste, which takes the affected curves off the chart
 * during the paste.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization.Charting.Compatible;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VALRENO;
using VALRENO.Common;
using StormLibrary.BusinessObjects;
using ThirdParty.Controls;
using LineSeries = System.Windows.Controls.DataVisualization.Charting.Compatible.LineSeries;

namespace StormLibrary {
    /// <summary>
    /// Interaction logic for IDFContorl.xaml
    /// </summary>
    public partial class IDFContorl : UserControl {
        public IDFContorl() {
            InitializeComponent();

            // Data Grid Context Menu
            _grid_AB.ContextMenu = new ContextMenu();
            // The AB and ABC grids use the stock Copy and Paste commands aimed at the grid itself.
            _grid_AB.ContextMenu.Items.Add(new MenuItem { Header = "Copy", Command = ApplicationCommands.Copy, CommandTarget = _grid_AB });
            _grid_AB.ContextMenu.Items.Add(new MenuItem { Header = "Paste", Command = ApplicationCommands.Paste, CommandTarget = _grid_AB });
            _grid_ABC.ContextMenu = new ContextMenu();
            _grid_ABC.ContextMenu.Items.Add(new MenuItem { Header = "Copy", Command = ApplicationCommands.Copy, CommandTarget = _grid_ABC });
            _grid_ABC.ContextMenu.Items.Add(new MenuItem { Header = "Paste", Command = ApplicationCommands.Paste, CommandTarget = _grid_ABC });
            _grid_datapair.ContextMenu = new ContextMenu();
            _grid_datapair.ContextMenu.Items.Add(new MenuItem { Header = "Copy", Command = ApplicationCommands.Copy, CommandTarget = _grid_datapair });
            // The data-pair grid's Paste goes through PasteCommand, with the grid as parameter, so
            // that chart series are removed and re-added around the paste.
            _grid_datapair.ContextMenu.Items.Add(new MenuItem {
                Header = "Paste", Command = PasteCommand, CommandParameter = _grid_datapair, CommandTarget = _grid_datapair
            });

            // The old group is unhooked first, so edits to its curves no longer redraw this chart.
            DataContextChanged += (s, e) => {
                var oldGroup = e.OldValue as IDFGroup;
                if (oldGroup != null) {
                    oldGroup.IDFCurves.CollectionChanged -= updateChart;
                    foreach (var curve in oldGroup.IDFCurves) {
                        (curve as IDFCurve).PropertyChanged -= RedrawCharts;
                    }
                }

                var newGroup = e.NewValue as IDFGroup;
                if (newGroup != null) {
                    // The chart is cleared before the new group's curves are added, so series from
                    // the previous group do not remain.
                    idfChart.Series.Clear();
                    newGroup.IDFCurves.CollectionChanged += updateChart;
                    foreach (var curve in newGroup.IDFCurves) {
                        (curve as IDFCurve).PropertyChanged += RedrawCharts;
                    }
                    // Curves are added without recoloring, and UpdateCurveColor runs once after
                    // the last one.
                    foreach (IDFCurve curve in newGroup.IDFCurves) {
                        AddCurve(curve, false);
                    }
                    UpdateCurveColor();
                }
            };
        }

        #region Paste
        private ICommand _pasteCommand; // RelayCommand
        public ICommand PasteCommand {
            get {
                // lazy loading
                if (_pasteCommand == null) {
                    // The command is created on first access and then reused. It can run whenever
                    // the stock Paste command can.
                    _pasteCommand = new RelayCommand(param => this.PasteExecute(param), param => this.PasteCanExecute());
                }
                return _pasteCommand;
            }
        }
        public void PasteExecute(object param) {
            var idf = DataContext as IDFGroup;
            if (idf == null) {
                return;
            }
            var grid = param as VALRENODataGrid;
            var clipboardRows = ClipboardHelper.ParseClipboardData();
            // IndexOf returns -1 when there is no current row, so the paste then starts at row 0.
            var start_index = Math.Max(grid.Items.IndexOf(grid.CurrentItem), 0);
            // The range is clipped to the grid. With 5 rows, current row 3 and 4 clipboard rows,
            // the range is rows 3 to min(4, 6) = 4.
            var end_index = Math.Min(grid.Items.Count - 1, start_index + clipboardRows.Count - 1);

            // remove curve first
            var list_view = idf.IDFCurves as ListCollectionView;
            // Data-pair series are removed before the paste because RemoveCurve finds a series by
            // its return-period title. If the paste changed ReturnPeriod first, the lookup would
            // no longer match.
            for (int i = start_index; i <= end_index; i++) {
                var idfcurve = list_view.GetItemAt(i) as IDFCurve;
                if (idfcurve is IDFCurveDataPair) {
                    (idfcurve as IDFCurveDataPair).DisableCalculatingABC();
                    RemoveCurve(idfcurve, false);
                }
            }

            // execute paste
            ApplicationCommands.Paste.Execute(null, null);

            // add curve
            for (int i = start_index; i <= end_index; i++) {
                // The same rows are read again after the paste. ABC calculation is turned back on
                // and a series is added for the pasted values.
                var idfcurve = list_view.GetItemAt(i) as IDFCurve;
                if (idfcurve is IDFCurveDataPair) {
                    (idfcurve as IDFCurveDataPair).EnableCalculatingABC();
                    AddCurve(idfcurve, false);
                }
                UpdateCurveColor();
            }
        }
        public bool PasteCanExecute() {
            return ApplicationCommands.Paste.CanExecute(null, null);
        }
        #endregion

        /// <summary>
        /// Any return-period edit rebuilds every series, ordered by ascending return period, from
        /// the list picked by UsingABC: 1 for ABC, 2 for AB, anything else for data pairs.
        /// </summary>
        private void RedrawCharts(object sender, PropertyChangedEventArgs e) {
            // Other property changes are ignored here.
            if (e.PropertyName.Equals("ReturnPeriod")) {
                idfChart.Series.Clear();
                var idf = this.DataContext as IDFGroup;
                if (idf != null) {
                    ICollectionView list_view = null;
                    if (idf.UsingABC == 1) {
                        list_view = new ListCollectionView(idf.IDFCurveABCs);
                    } else if (idf.UsingABC == 2) {
                        list_view = new ListCollectionView(idf.IDFCurveABs);
                    } else {
                        list_view = new ListCollectionView(idf.IDFCurveDataPairs);
                    }
                    // Sorting means series are added in ascending return-period order. Each
                    // AddCurve call recolors the whole chart.
                    list_view.SortDescriptions.Add(new SortDescription("ReturnPeriod", ListSortDirection.Ascending));
                    foreach (IDFCurve curve in list_view) {
                        AddCurve(curve, true);
                    }
                }
            }
        }

        #region Chart
        private void updateChart(object sender, NotifyCollectionChangedEventArgs e) {
            // Only Add and Remove are handled, and any other collection action leaves the chart as
            // it is. New curves are also hooked to RedrawCharts so their return-period edits are
            // picked up.
            if (e.Action == NotifyCollectionChangedAction.Add) {
                foreach (var new_item in e.NewItems) {
                    var new_curve = new_item as IDFCurve;
                    if (new_curve != null) {
                        new_curve.PropertyChanged += RedrawCharts;
                    }
                    // AddCurve returns at once for items that are not IDFCurve.
                    AddCurve(new_curve);
                }
            } else if (e.Action == NotifyCollectionChangedAction.Remove) {
                foreach (var old_itme in e.OldItems) {
                    RemoveCurve(old_itme as IDFCurve);
                }
            }
        }
        public void AddCurve(IDFCurve curve, bool updateColor = true) {
            if (curve == null) {
                return;
            }
            LineSeries series = new LineSeries();
            // Each point plots Intensity against Duration_Int from the curve's
            // IDFDurationIntensities.
            series.DependentValuePath = "Intensity";
            series.IndependentValuePath = "Duration_Int";
            var binding = new Binding("IDFDurationIntensities");
            binding.Source = curve;
            series.SetBinding(LineSeries.ItemsSourceProperty, binding);
            // The title is bound through ReturnPeriodConverter, and later lookups rely on that
            // exact text.
            binding = new Binding("ReturnPeriod");
            binding.Source = curve;
            binding.Converter = new ReturnPeriodConverter();
            series.SetBinding(LineSeries.TitleProperty, binding);
            idfChart.Series.Add(series);
            if (updateColor) {
                UpdateCurveColor();
            }
        }

        public void RemoveCurve(IDFCurve curve, bool updateColor = true) {
            if (curve == null) {
                return;
            }
            var conveter = new ReturnPeriodConverter();
            // The title is rebuilt with the same converter that AddCurve uses, so it matches the
            // bound series title.
            var title = conveter.Convert(curve.ReturnPeriod, null, null, null).ToString();
            // Only the first series with that title is removed, even if several curves share a
            // return period.
            var series
                = idfChart.Series
                .Where(item => item is LineSeries && (item as LineSeries).Title.Equals(title))
                .FirstOrDefault() as LineSeries;
            if (series != null) {
                idfChart.Series.Remove(series);
            }
            if (updateColor) {
                UpdateCurveColor();
            }
        }
        /// <summary>
        /// Set color of all datapoints and connection lines to the given color
        /// </summary>
        private void SetLineColor(LineSeries line, Color color) {
            if (line == null) {
                return;
            }

            Style pointStyle = new Style(typeof(LineDataPoint));
            pointStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(color)));
            line.DataPointStyle = pointStyle;
            Style lineStyle = new Style(typeof(Polyline));
            lineStyle.Setters.Add(new Setter(Polyline.StrokeProperty, new SolidColorBrush(color)));
            line.PolylineStyle = lineStyle;

        }
        /// <summary>
        /// Change color of the series based on return period
        /// </summary>
        private void UpdateCurveColor() {
            // An empty chart needs no coloring, and a single series is always drawn in pure green.
            if (idfChart.Series.Count == 0) {
                return;
            }
            if (idfChart.Series.Count == 1) {
                SetLineColor(idfChart.Series[0] as LineSeries, Color.FromRgb(0, 255, 0));
                return;
            }

            var start_color = Color.FromRgb(0, 255, 0);
            var end_color = Color.FromRgb(255, 0, 0);
            var idf = this.DataContext as IDFGroup;
            int return_min = idf.MinReturnPeriod;
            int return_max = idf.MaxReturnPeriod;
            var converter = new ReturnPeriodConverter();
            for (int i = 0; i < idfChart.Series.Count; i++) {
                float percentage = 0;
                // When the group's minimum and maximum return periods are equal, the percentage
                // stays 0 and every series is green.
                if (return_max > return_min) {
                    var series = idfChart.Series[i] as LineSeries;
                    // The return period is read back from the series title. For example, with min
                    // 10 and max 110, a series titled from 35 gets (35 - 10) / 100 = 0.25.
                    percentage = (Convert.ToInt32(converter.ConvertBack(series.Title, null, null, null)) - return_min) * 1.0f / (return_max - return_min);
                }
                // Each channel is interpolated linearly from green to red. At 0.25, r =
                // round(63.75) = 64, g = round(191.25) = 191 and b = 0.
                byte r = (byte)Math.Round(start_color.R * (1 - percentage) + end_color.R * percentage);
                byte g = (byte)Math.Round(start_color.G * (1 - percentage) + end_color.G * percentage);
                byte b = (byte)Math.Round(start_color.B * (1 - percentage) + end_color.B * percentage);
                SetLineColor(idfChart.Series[i] as LineSeries, Color.FromRgb(r, g, b));
            }
        }
        #endregion
    }
}

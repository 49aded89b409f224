/*
 * Window that shows a flow record and lets the user move its monitored series to a new start date.
 * When the date picker's selection differs from the flow's StartingTime and the user confirms,
 * every value gets a new timestamp at fixed steps from the new date, and the series is saved.
 */
namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for FlowViewer.xaml
    /// </summary>
    public partial class FlowViewer : System.Windows.Window
    {
        public FlowViewer(BusinessObjects.Data.Flow flow)
        {
            InitializeComponent();
            this.DataContext = flow;

            _dtPicker.SelectedDateChanged += (s, e) =>
            {
                var dt = _dtPicker.SelectedDate;
                if (dt.HasValue)
                {
                    var preDt = flow.StartingTime;
                    // Choosing the flow's current start date again does nothing.
                    if (dt.Value != preDt)
                    {
                        if (System.Windows.MessageBox.Show("Do you want to update Date for Flow Data?", "Flow", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        {
                            // Timestamps are rebuilt from the step rather than shifted by an
                            // offset; for example, with a step of 15, three values get the new
                            // start, start plus 15 minutes and start plus 30 minutes.
                            double timeStepMinute = flow.TimeStepMinute;
                            System.Collections.Generic.List<BusinessObjects.Data.FlowTimeSeries> timeSeries = new System.Collections.Generic.List<VO3.BusinessObjects.Data.FlowTimeSeries>();
                            var datetime = dt.Value;
                            foreach (var ft in flow.MonitoredFlowTimeSeries)
                            {
                                timeSeries.Add(new VO3.BusinessObjects.Data.FlowTimeSeries() { DateTime = datetime, Value = ft.Value });
                                datetime = datetime.AddMinutes(timeStepMinute);
                            }
                            // An empty monitored series saves nothing.
                            if (timeSeries.Count > 0)
                            {
                                flow.SaveTimeSeries(timeSeries);
                            }
                        }
                    }
                }
            };
        }
    }
}

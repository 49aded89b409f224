/*
 * Dialog that edits a sinusoidal parameter through its view model and plots the parameter's yearly
 * values against days with ZedGraph. Every change on the parameter other than one named Summary
 * redraws the curve, so the plot follows edits as they happen. The OK button sets DialogResult to
 * true, which the caller uses to decide whether to copy the edited values back.
 */
namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// Interaction logic for SinusoidalParameterEditor.xaml
    /// </summary>
    public partial class SinusoidalParameterEditor : System.Windows.Window
    {
        SinusoidalParameterEditorViewModel _viewModel;
        public SinusoidalParameterEditor(BusinessObjects.COtthymo.Parameters.SinusoidalParameter para)
        {
            InitializeComponent();

            // A change named Summary does not trigger a redraw; a change to any other property
            // does.
            para.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler((ss, ee) => 
                {
                    if (!ee.PropertyName.Equals("Summary")) RefreshZedGraph(para);
                });

            _viewModel = new SinusoidalParameterEditorViewModel(para);
            this.DataContext = _viewModel;

            // The axis setup runs once, and then the first curve is drawn from the current values.
            InitializeZedGraph(para);
            RefreshZedGraph(para);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        void InitializeZedGraph(BusinessObjects.COtthymo.Parameters.SinusoidalParameter para)
        {
            ZedGraph.GraphPane graphPane = this._zedGraph.GraphPane;
            graphPane.Title.IsVisible = false;
            graphPane.Legend.IsVisible = false;
            graphPane.XAxis.Title.Text = "Time";
            graphPane.XAxis.Type = ZedGraph.AxisType.DateAsOrdinal;
            // The Y axis title is built from the parameter's name and unit in the form Name(Unit).
            graphPane.YAxis.Title.Text = string.Format("{0}({1})", para.Name, para.Unit);
            this._zedGraph.AxisChange();
        }

        void RefreshZedGraph(BusinessObjects.COtthymo.Parameters.SinusoidalParameter para)
        {
            ZedGraph.GraphPane graphPane = this._zedGraph.GraphPane;
            // Curves are cleared first so that each refresh shows exactly one curve.
            graphPane.CurveList.Clear();

            var lineItem = graphPane.AddCurve("", para.Days, para.YearlyValues, System.Drawing.Color.Blue, ZedGraph.SymbolType.None);
            lineItem.Line.Width = 2;
            lineItem.Line.IsAntiAlias = true;
        
            // AxisChange rescales the axes to the new data before Refresh repaints the control.
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
        }
    }
}

/*
 * Seven window or template classes each get a private handler with ZedGraph's PointValueEvent
 * signature. Each passes the curve and point index to PresentationFunctions.GetDatePointValueText
 * and returns that text unchanged, so all these graphs format point tooltips the same way. The
 * sender and pane arguments go unused. To change the tooltip format, change the shared helper, not
 * these handlers.
 */
using ZedGraph;

// The point tooltips of the date axis graphs whose XAML or code hooks a PointValueEvent handler.

namespace VO3.Windows.SWMM
{
    public partial class CrossPlotResults
    {
        /// <summary>
        /// iPt is the index of the hovered point within curve's points, as ZedGraph passes it.
        /// </summary>
        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }

    public partial class PlotCalibrationGraph
    {
        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }

    public partial class PlotCalibrationGraphCOtthymo
    {
        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }

    public partial class PlotResults
    {
        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }
}

namespace VO3.Windows
{
    public partial class HydrographOutput
    {
        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }
}

namespace VO3.Windows.COtthymo
{
    public partial class ScenarioComparison
    {
        /// <summary>
        /// This handler's name differs from the others, so whatever hooks it to the graph's event
        /// must refer to this exact name; renaming one side alone breaks that link.
        /// </summary>
        private string _timeserisGraph_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }
}

namespace VO3.Templates
{
    public partial class ObservedTemplate
    {
        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            return PresentationFunctions.GetDatePointValueText(curve, iPt);
        }
    }
}

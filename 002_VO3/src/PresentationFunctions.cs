using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ZedGraph;

namespace VO3
{
    /// <summary>
    /// Small helpers shared by the views: finding the item under the mouse in a list and binding a
    /// property from code.
    /// </summary>
    public static class PresentationFunctions
    {
        /// <summary>
        /// The data item whose container lies under the point (relative to the list), or null when
        /// the point is on no item.
        /// </summary>
        public static object GetDataFromListBox(ListBox source, Point point)
        {
            DependencyObject element = source.InputHitTest(point) as DependencyObject;
            while (element != null && element != source)
            {
                object data = source.ItemContainerGenerator.ItemFromContainer(element);
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// Binds the target's property to the path on the source object, through the converter
        /// when one is given. A DataGridColumn is no FrameworkElement, so the binding goes through
        /// BindingOperations.
        /// </summary>
        public static BindingExpressionBase SetBinding(DependencyObject target, DependencyProperty property, object source, string path,
            IValueConverter converter, object converterParameter, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default)
        {
            Binding binding = new Binding(path)
            {
                Source = source,
                Converter = converter,
                ConverterParameter = converterParameter,
                UpdateSourceTrigger = updateSourceTrigger
            };
            return BindingOperations.SetBinding(target, property, binding);
        }

        /// <summary>
        /// Tooltip of a point on a date axis graph: the curve's label, the point's date and its
        /// value.
        /// </summary>
        public static string GetDatePointValueText(CurveItem curve, int iPt)
        {
            PointPair point = curve.Points[iPt];
            return string.Format("{0}\n{1:yyyy-MM-dd HH:mm}\n{2:G6}", curve.Label.Text, XDate.XLDateToDateTime(point.X), point.Y);
        }
    }
}

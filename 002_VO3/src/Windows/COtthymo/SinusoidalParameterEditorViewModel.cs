/*
 * Binding source for the sinusoidal parameter dialog that exposes the parameter being edited and,
 * for choosing a month, a new list of month numbers 1 to 12 on each read.
 */
namespace VO3.Windows.COtthymo
{
    public class SinusoidalParameterEditorViewModel : VALRENO.Common.ViewModelBase
    {
        public SinusoidalParameterEditorViewModel(BusinessObjects.COtthymo.Parameters.SinusoidalParameter para)
        {
            Parameter = para;
        }

        public BusinessObjects.COtthymo.Parameters.SinusoidalParameter Parameter { get; private set; }

        public System.Collections.Generic.List<int> AllMonthes
        {
            get { return new System.Collections.Generic.List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }; }
        }
    }
}

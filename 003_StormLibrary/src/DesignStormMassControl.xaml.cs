/*
 * When the DataContext becomes a DesignStormMass with an empty DesignStormTimeSeries, the control
 * calls calculateTimeSeries(false) on it. Any other context, and any storm that already has a
 * series, is left unchanged.
 */
using StormLibrary.BusinessObjects;
using System.Windows;
using System.Windows.Controls;
namespace StormLibrary {
	public partial class DesignStormMassControl : UserControl {
		public DesignStormMassControl() {
			InitializeComponent();

            DataContextChanged += (s, e) =>
                {
                    var vm = e.NewValue as DesignStormMass;
                    if (vm != null && vm.DesignStormTimeSeries.Count == 0) {
                        vm.calculateTimeSeries(false);
                    }
                };
		}
	}
}

using StormLibrary.BusinessObjects;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.Interfaces;
using ZedGraph;
namespace StormLibrary {
	public partial class StormControl : UserControl {
		public StormControl() {
			InitializeComponent();
			// The graph is redrawn each time the bound storm changes, including when it is
			// cleared.
			DataContextChanged += (s, e) => {
				UpdateZedGraph();
			};
		}
	}
}

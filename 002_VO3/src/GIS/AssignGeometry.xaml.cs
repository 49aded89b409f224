/*
 * Lets the user give a glyph of the active scenario a map geometry, either by taking a feature
 * already selected on the map or by drawing a new shape. The window creates its view model and
 * shows the glyphs through the _glyphcollection view, refreshing that view after each action so
 * the filter runs again. The view model picks the geometry kind from the shape type declared on
 * the glyph's class. It writes the result through the scenario's undo/redo stack and then zooms
 * the canvas to the map extent.
 */
using VALRENO.Common;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VO3.BusinessObjects;

namespace VO3.GIS
{
	/// <summary>
	/// Interaction logic for AssignGeometry.xaml
	/// </summary>
	public partial class AssignGeometry : Window
	{
		private AssignGeometryViewModel _viewModel;

		public AssignGeometry()
		{
			// The view model is set as DataContext before InitializeComponent, so the XAML sees it
			// from the start.
			this.DataContext = _viewModel = new AssignGeometryViewModel();
			InitializeComponent();
		}

		private void bnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void bnAssignSelectedShape_Click(object sender, RoutedEventArgs e)
		{
			if (_viewModel.SelectedGlyph == null)
			{
				MessageBox.Show(VO3.Properties.Resources.ADDGEOMETRY_E_SELECTCOMMAND, Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
			}
			else
			{
				if (!_viewModel.AssignSelectedShape())
				{
					MessageBox.Show(VO3.Properties.Resources.ADDGEOMETRY_E_SELECTIONINVALID, Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
				}
			}
			// Refreshes whether or not the assignment worked, so a glyph that just got a geometry
			// drops out of the filtered list.
			refreshGlyphView();
		}

		private void bnAssignNewGeometry_Click(object sender, RoutedEventArgs e)
		{
			if (_viewModel.SelectedGlyph == null)
			{
				MessageBox.Show(VO3.Properties.Resources.ADDGEOMETRY_E_SELECTCOMMAND, Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
				return;
			}

			// refreshGlyphView is passed as the callback because the new shape is assigned only
			// when drawing on the map finishes, not before this call returns.
			_viewModel.CreateNewGeometry(refreshGlyphView);
		}

		/// <summary>
		/// Returns true only to match the Func&lt;bool&gt; callback that CreateNewGeometry expects.
		/// </summary>
		private bool refreshGlyphView()
		{
			((this.FindResource("_glyphcollection") as CollectionViewSource).View).Refresh();
			return true;
		}

		private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
		{
			// When the filter is off, Accepted keeps its default and every item stays visible.
			// When it is on, only glyphs that still have no geometry pass.
			if (_viewModel.GeometryFilter)
			{
				e.Accepted = e.Item is Glyph && (e.Item as Glyph).Geometry == null;
			}
		}

		/// <summary>
		/// The filter reads GeometryFilter only when the view refreshes, so a refresh follows the
		/// check.
		/// </summary>
		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			refreshGlyphView();
		}
	}

	public class AssignGeometryViewModel : VALRENO.Common.ViewModelBase
	{
		#region Properties
		private Scenario _scenario;

		private Glyph _selectedGlyph;
		public Glyph SelectedGlyph
		{
			get { return this._selectedGlyph; }
			set
			{
				// An equal value returns early, so no PropertyChanged is raised.
				if (this._selectedGlyph == value)
				{ return; }
				this._selectedGlyph = value;
				OnPropertyChanged("SelectedGlyph");
			}
		}

		public bool GeometryFilter { get; set; }
		#endregion

		public AssignGeometryViewModel()
		{
			this.GeometryFilter = true;
			// The scenario is read once here, so a later change of the active scenario does not
			// reach this view model.
			this._scenario = Scenario.ActiveScenario;
		}

		public bool AssignSelectedShape()
		{
			var selectedFeatures = this._scenario.GISMap.GetSelectedFeatures();
			bool returnValue = false;

			if (this._selectedGlyph != null)
			{
				ESRI.ArcGIS.Geometry.IGeometry geom = null;

				// The geometry kind comes from the ShapeTypeAttribute on the glyph's class, and
				// the first selected feature whose shape copy has that interface is used. For
				// example, a polygon glyph with one point and one polygon selected takes the
				// polygon. An unlisted shape type leaves geom null.
				switch (ShapeTypeAttribute.GetShapeType(this._selectedGlyph.GetType()))
				{
					case global::GIS.BusinessObjects.ShapeTypes.Points:
						geom = selectedFeatures.Select(item => item.ShapeCopy).OfType<ESRI.ArcGIS.Geometry.IPoint>().FirstOrDefault();
						break;
					case global::GIS.BusinessObjects.ShapeTypes.Polygons:
						geom = selectedFeatures.Select(item => item.ShapeCopy).OfType<ESRI.ArcGIS.Geometry.IPolygon>().FirstOrDefault();
						break;
					case global::GIS.BusinessObjects.ShapeTypes.Polylines:
						geom = selectedFeatures.Select(item => item.ShapeCopy).OfType<ESRI.ArcGIS.Geometry.IPolyline>().FirstOrDefault();
						break;
					default:
						break;
				}

				if (geom != null)
				{
					_scenario.UndoRedo.InsertUndoRedo(new SetGlyphGeometryCommand(_selectedGlyph, geom), true);
					returnValue = true;
					VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.ZoomCanvasToMapExtent();
				}
				else
				{
					// With no matching feature, the select tool is switched on so the user can
					// pick one, and false is returned.
					VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel.SetCurrentTool_Select();
				}				
			}
			// Also false when no glyph is selected.
			return returnValue;
		}

		public void CreateNewGeometry(Func<bool> afterCreate)
		{
			if (this._selectedGlyph != null)
			{
				GISViewModel gisViewModel = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel;
				var captureEvent = gisViewModel.GISGeometryCaptureEvent;
				
				// The current tool is cleared before the capture starts.
				gisViewModel.SetCurrentTool(GISViewModel.ToolType.None, null);
				switch (ShapeTypeAttribute.GetShapeType(this._selectedGlyph.GetType()))
				{
					case global::GIS.BusinessObjects.ShapeTypes.Points:
						captureEvent.CapturePoint((geometry, from, to) =>
						{
							// The lambda reads _selectedGlyph when it runs, so the glyph selected
							// at that moment gets the shape. An empty drawing is ignored and
							// triggers no refresh.
							if (geometry.IsEmpty) return ;
							
							_scenario.UndoRedo.InsertUndoRedo(new SetGlyphGeometryCommand(_selectedGlyph, geometry), true);							
							if (afterCreate != null) afterCreate();
							gisViewModel.ScenarioMainViewModel.ZoomCanvasToMapExtent();							
						}, true, false);
						break;
					case global::GIS.BusinessObjects.ShapeTypes.Polygons:
						captureEvent.CapturePolygon((geometry, from, to) =>
						{
							if (geometry.IsEmpty) return;
							_scenario.UndoRedo.InsertUndoRedo(new SetGlyphGeometryCommand(_selectedGlyph, geometry), true);
							if (afterCreate != null) afterCreate();
							gisViewModel.ScenarioMainViewModel.ZoomCanvasToMapExtent();
							}, null, true);
						break;
					case global::GIS.BusinessObjects.ShapeTypes.Polylines:
						captureEvent.CapturePolyLine((geometry, from, to) =>
						{
							if (geometry.IsEmpty) return;
							_scenario.UndoRedo.InsertUndoRedo(new SetGlyphGeometryCommand(_selectedGlyph, geometry), true);
							if (afterCreate != null) afterCreate();
							gisViewModel.ScenarioMainViewModel.ZoomCanvasToMapExtent();
							}, null, true);
						break;
					default:
						break;
				}

				
			}
		}
	}
}

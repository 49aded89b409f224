/*
 * Runs a dialog that turns point, polyline and multipoint layers into a raster through
 * DEMRecondition.MassPointToRaster. The parameters live in a static object shared by every
 * opening. Each opening clears the selected layers, resets the output folder to the project
 * directory and starts an edit session before the XAML loads. The add and remove buttons move
 * layers between AvailableLayers, which is filled from the active scenario's map, and the
 * parameters' SelectedLayers. bnOk_Click validates, runs the conversion and commits with EndEdit;
 * OnClosing blocks closing while the content is disabled and otherwise calls CancelEdit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using VALRENO;
using GIS.BusinessObjects;
using GongSolutions.Wpf.DragDrop;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Parameter;
using ThirdParty.Logger;
using ThirdParty.Controls;
using VO3.Properties;
using ESRI.ArcGIS.Controls;
using System.Diagnostics;

namespace VO3.GIS.DEMReconditioning
{
	/// <summary>
	/// Interaction logic for MassPointToRaster.xaml
	/// </summary>
	public partial class MassPointToRaster : Window
	{
		#region Window requirements
		public static DEMRecondition DEMReconditionParameters { get; set; }
		/// <summary>
		/// Holds the layers not yet chosen; a layer added to SelectedLayers is removed from here,
		/// and a removed layer is put back.
		/// </summary>
		public ObservableCollection<ImportedLayer> AvailableLayers { get { return _availableLayers; } }
		public ImportedLayer SelectedLayer { get; set; }
		public ImportedLayer RemoveLayer { get; set; }
		#endregion

		private ObservableCollection<ImportedLayer> _availableLayers = new ObservableCollection<ImportedLayer>();

		public MassPointToRaster()
		{
			if (DEMReconditionParameters == null)
			{
				DEMReconditionParameters = new DEMRecondition();
			}
			// Layers chosen in an earlier opening are dropped, because AvailableLayers is rebuilt
			// from the map for each new window.
			DEMReconditionParameters.SelectedLayers.Clear();
			DEMReconditionParameters.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
			DEMReconditionParameters.BeginEdit();
			PopulateAvailableLayers();
			InitializeComponent();
		}

		private void bnAddLayer_Click(object sender, RoutedEventArgs e)
		{
			// With no layer highlighted the button does nothing.
			if (SelectedLayer == null)
			{
				return;
			}
			DEMReconditionParameters.SelectedLayers.Add(SelectedLayer);
			AvailableLayers.Remove(SelectedLayer);
		}
		private void bnRemoveLayer_Click(object sender, RoutedEventArgs e)
		{
			// Moves RemoveLayer from the parameters back into the available list.
			AvailableLayers.Add(RemoveLayer);
			DEMReconditionParameters.SelectedLayers.Remove(RemoveLayer);
		}
		private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
		{
			// The dialog's return value replaces the path as it is.
			DEMReconditionParameters.OutputFilePath = FileDialogs.OpenFolderDialog(DEMReconditionParameters.OutputFilePath);
		}
		private void bnOk_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Block window's controls
				((UIElement)this.Content).IsEnabled = false;

				// Validating the input/output parameters
				var message = DEMReconditionParameters.Error;

				if (!String.IsNullOrWhiteSpace(message))
				{
					MessageBox.Show(message, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// Runs against Scenario.ActiveScenario, the same scenario whose map supplied the
				// available layers.
				if (!DEMReconditionParameters.MassPointToRaster(Scenario.ActiveScenario))
				{
					MessageBox.Show(VO3.Properties.Resources.FLOWPATH_E_GENERATEGISLAYERS, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				// Unblock window's controls
				((UIElement)this.Content).IsEnabled = true;
				// Accepting changes to the parameters
				DEMReconditionParameters.EndEdit();
				DialogResult = true;
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
				MessageBox.Show(VO3.Properties.Resources.FLOWPATH_E_GENERATEGISLAYERS, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				// Unblock window's controls
				((UIElement)this.Content).IsEnabled = true;
			}
		}
		/// <summary>
		/// While a run has the content disabled, the close is cancelled; otherwise CancelEdit is
		/// called, including after a successful EndEdit.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (!((UIElement)this.Content).IsEnabled)
			{
				base.OnClosing(e);
				e.Cancel = true;

				return;
			}

			// Canceling changes to the input/output parameters
			DEMReconditionParameters.CancelEdit();
		}

		/// <summary>
		/// Offers only feature layers whose feature class is point, polyline or multipoint, so
		/// raster and polygon layers are skipped. An exception is logged and leaves whatever layers
		/// were added before it.
		/// </summary>
		private void PopulateAvailableLayers()
		{
			try
			{

				// Identifying point, polyline and multipoint feature layers from the map
				var mapLayers = Scenario.ActiveScenario.GISMap.Layers.OfType<ImportedLayer>();

				foreach (var mapLayer in mapLayers)
				{
					if (mapLayer.ArcLayer is ESRI.ArcGIS.Carto.IFeatureLayer)
					{
						if ((((ESRI.ArcGIS.Carto.IFeatureLayer)mapLayer.ArcLayer).FeatureClass.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint)
							|| (((ESRI.ArcGIS.Carto.IFeatureLayer)mapLayer.ArcLayer).FeatureClass.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline)
							|| (((ESRI.ArcGIS.Carto.IFeatureLayer)mapLayer.ArcLayer).FeatureClass.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryMultipoint))
						{
							_availableLayers.Add(mapLayer);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
		}
	}
}

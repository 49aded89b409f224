/*
 * Builds a culvert raster from a raster layer, a culvert feature layer, four field names on that
 * layer and an output folder, all held by CulvertConditioningViewModel, which is set as the
 * DataContext. The view model validates through its string indexer. It reports the first missing
 * layer or field and stops there. bnOk_Click checks the Error text and passes the ArcGIS layer
 * objects and field names to GISFunctions.CreateCulvertRaster. It then adds the new CulvertRaster
 * folder to the scenario map with the spatial reference of the source raster. Choosing a different
 * culvert layer clears all four field choices.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using ThirdParty.Controls;
using VALRENO.Common;
using VO3.BusinessObjects.GIS.Layer;
using ESRI.ArcGIS.Geodatabase;
using VO3.Properties;
using System.IO;

namespace VO3.GIS.DEMReconditioning
{
	/// <summary>
	/// Interaction logic for CulvertConditioning.xaml
	/// </summary>
	public partial class CulvertConditioning : Window
	{
		#region Members
		// View model to hold all the logic
		public CulvertConditioningViewModel culvertConditioningModel;

		#endregion

		public CulvertConditioning(Scenario scenario)
		{
			InitializeComponent();
			culvertConditioningModel = new CulvertConditioningViewModel(scenario);
			// The view model is created after InitializeComponent, so bindings resolve only once
			// DataContext is assigned here.
			this.DataContext = culvertConditioningModel;
		}

		private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
		{
			string outputFilePath;

			// A null or empty result from the folder dialog leaves the current folder unchanged.
			if (!String.IsNullOrEmpty(outputFilePath = FileDialogs.OpenFolderDialog(culvertConditioningModel.OutputFolderPath))) { culvertConditioningModel.OutputFolderPath = outputFilePath; }
		}
		private void bnOk_Click(object sender, RoutedEventArgs e)
		{
			var message = culvertConditioningModel.Error;

			// Any error text stops the run, so CreateCulvertRaster is reached only with both
			// layers, all four fields and a folder set.
			if (!String.IsNullOrEmpty(message))
			{
				MessageBox.Show(message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// These as-casts give null when a chosen layer is not of the expected ArcGIS kind.
			var rasterDataset = culvertConditioningModel.RasterLayer.ArcLayer as IGeoDataset;
			var culvertFeatureLayer = culvertConditioningModel.CulvertLayer.ArcLayer as ESRI.ArcGIS.Carto.IFeatureLayer;
			var nodeIDField = culvertConditioningModel.NodeIDField;
			var toNodeIDField = culvertConditioningModel.ToNodeIDField;
			var elevationField = culvertConditioningModel.ElevationField;
			var widthField = culvertConditioningModel.WidthField;
			// Trims any trailing separators so exactly one goes before CulvertRaster; for example,
			// C:\Proj\ becomes C:\Proj\CulvertRaster.
			var outputRasterPath = culvertConditioningModel.OutputFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + "CulvertRaster";

			if (!global::GIS.BusinessObjects.GISFunctions.CreateCulvertRaster(rasterDataset, culvertFeatureLayer,
				nodeIDField, toNodeIDField, elevationField, widthField, outputRasterPath))
			{
				MessageBox.Show(VO3.Properties.Resources.CULVERTCONDITIONING_E_CREATERASTER, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// The dialog result is set only after the raster is created and added to the map.
			culvertConditioningModel.Scenario.GISMap.AddImportedLayer(outputRasterPath, (culvertConditioningModel.RasterLayer.ArcLayer as IGeoDataset).SpatialReference);

			this.DialogResult = true;
		}
	}


	/// <summary>
	/// Holds the dialog's choices for binding. Each setter returns early on an unchanged value, so
	/// OnPropertyChanged fires only on real changes.
	/// </summary>
	public class CulvertConditioningViewModel : ViewModelBase
	{
		#region Members
		// Model members
		private ImportedLayer _rasterLayer;
		private ImportedLayer _culvertLayer;
		private Scenario _scenario;
		private List<string> _culvertFields = new List<string>();
		private string _nodeIDField;
		private string _toNodeIDField;
		private string _elevationField;
		private string _widthField;
		private string _outputFolderpath;

		#endregion

		#region Properties

		public ImportedLayer RasterLayer
		{
			get { return _rasterLayer; }
			set
			{
				if (_rasterLayer == value) { return; }
				_rasterLayer = value;
				OnPropertyChanged("RasterLayer");
			}
		}
		public ImportedLayer CulvertLayer
		{
			get { return _culvertLayer; }
			set
			{
				if (_culvertLayer == value) { return; }
				_culvertLayer = value;
				OnPropertyChanged("CulvertLayer");

				// Field names picked from the previous culvert layer no longer apply. Clearing
				// them also raises their change notifications, so validation asks for them again.
				NodeIDField = null;
				ToNodeIDField = null;
				ElevationField = null;
				WidthField = null;
			}
		}
		public Scenario Scenario
		{
			get { return _scenario; }
		}
		public string NodeIDField
		{
			get { return _nodeIDField; }
			set
			{
				if (_nodeIDField == value) { return; }
				_nodeIDField = value;
				OnPropertyChanged("NodeIDField");
			}
		}
		public string ToNodeIDField
		{
			get { return _toNodeIDField; }
			set
			{
				if (_toNodeIDField == value) { return; }
				_toNodeIDField = value;
				OnPropertyChanged("ToNodeIDField");
			}
		}
		public string ElevationField
		{
			get { return _elevationField; }
			set
			{
				if (_elevationField == value) { return; }
				_elevationField = value;
				OnPropertyChanged("ElevationField");
			}
		}
		public string WidthField
		{
			get { return _widthField; }
			set
			{
				if (_widthField == value) { return; }
				_widthField = value;
				OnPropertyChanged("WidthField");
			}
		}
		public string OutputFolderPath
		{
			get { return _outputFolderpath; }
			set
			{
				if (_outputFolderpath == value) { return; }
				_outputFolderpath = value;
				OnPropertyChanged("OutputFolderPath");
			}
		}
		#endregion

		/// <summary>
		/// Defaults the output folder to the directory of the project file; with no project file
		/// path it stays null and the indexer reports it.
		/// </summary>
		public CulvertConditioningViewModel(Scenario scenario)
		{
			_scenario = scenario;
			if(scenario.Project.FilePath != null)
			{
				var csProjectInfo = new FileInfo(scenario.Project.FilePath);
				OutputFolderPath = csProjectInfo.DirectoryName;
			}
		}

		/// <summary>
		/// With a null or empty column name, every check runs in order, and the first missing layer
		/// or field returns its message at once. For example, with no culvert layer and no output
		/// folder, only the layer message comes back. Every message ends in a newline, so any
		/// failure gives a non-empty string.
		/// </summary>
		public override string this[string columnName]
		{
			get
			{
				var result = string.Empty;

				if (String.IsNullOrEmpty(columnName) || columnName == "RasterLayer")
				{
					if (this.RasterLayer == null)
					{
						result += Resources.LAYERFIELDSELECTION_E_SELECTEDLAYER + Environment.NewLine;
						return result;						
					}
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "CulvertLayer")
				{
					if (this.CulvertLayer == null)
					{
						result += Resources.LAYERFIELDSELECTION_E_SELECTEDLAYER + Environment.NewLine;
						return result;
					}
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "NodeIDField")
				{
					if (String.IsNullOrEmpty(NodeIDField))
					{
						result += Resources.LAYERFIELDSELECTION_E_SELECTFIELD + Environment.NewLine;
						return result;
					}
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "ToNodeIDField")
				{
					if (String.IsNullOrEmpty(ToNodeIDField))
					{
						result += Resources.LAYERFIELDSELECTION_E_SELECTFIELD + Environment.NewLine;
						return result;
					}
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "ElevationField")
				{
					if (String.IsNullOrEmpty(ElevationField))
					{
						result += Resources.LAYERFIELDSELECTION_E_SELECTFIELD + Environment.NewLine;
						return result;
					}
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "WidthField")
				{
					if (String.IsNullOrEmpty(WidthField))
					{
						result += Resources.LAYERFIELDSELECTION_E_SELECTFIELD + Environment.NewLine;
						return result;
					}
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "OutputFolderPath")
				{
					if (String.IsNullOrEmpty(OutputFolderPath))
						result += VO3.Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED + Environment.NewLine;
				}

				return result;
			}
		}
	}
}

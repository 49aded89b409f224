using System;
using System.IO;
using System.Linq;
using System.Text;
using VALRENO.Common;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using VO3;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.GIS;
using ThirdParty.Logger;



namespace VO3.GIS.DEMReconditioning
{
	/// <summary>
	/// Class to hold the LIDAR filtering logic
	/// </summary>
	public class LidarFilteringViewModel : ViewModelBase
	{
		/// <summary>
		/// DEM layer to use for LIDAR filtering
		/// </summary>
		private ImportedLayer _demLayer;
		/// <summary>
		/// Difference threshold for LIDAR filtering
		/// </summary>
		private double _threshold = 1.0;
		/// <summary>
		/// Input folder path containing LIDAR text files
		/// </summary>
		private string _inputFolderPath;
		/// <summary>
		/// Flags if the window is currently busy
		/// </summary>
		private bool _isBusy;
		

		/// <summary>
		/// Gets the map of the active scenario
		/// </summary>
		public GenericMap Map
		{
			get
			{
				return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap;
			}
		}
		/// <summary>
		/// Gets or sets the DEM layer
		/// </summary>
		public ImportedLayer DEMLayer
		{
			get	{ return _demLayer;}
			set	{ _demLayer = value; OnPropertyChanged("DEMLayer");}
		}
		/// <summary>
		/// Gets or sets the threshold value
		/// </summary>
		public double Threshold
		{
			get	{ return _threshold;}
			set	{ _threshold = value; OnPropertyChanged("Threshold");}
		}
		/// <summary>
		/// Gets or sets the input folder path containing LIDAR text files
		/// </summary>
		public string InputFolderPath
		{
			get { return _inputFolderPath; }
			set
			{
				if (_inputFolderPath == value) { return; }
				_inputFolderPath = value;
				OnPropertyChanged("InputFolderPath");
			}
		}
		/// <summary>
		/// Gets or sets flag indicating the window is busy
		/// </summary>
		public bool IsBusy
		{
			get	{ return _isBusy;}
			set	{ _isBusy = value; OnPropertyChanged("IsBusy");}
		}

		/// <summary>
		/// Validates the different properties for the ViewModel
		/// </summary>
		/// <param name="columnName">Name of the property to test for validation</param>
		/// <returns>Empty string if validation passes, error message if a validation rule is broken</returns>
		public override string this[string columnName]
		{
			get
			{
				var result = new StringBuilder();

				// This compares against "DemLayer" while the property is raised as "DEMLayer", so
				// only the whole-object check with an empty name reports a missing layer.
				if (String.IsNullOrEmpty(columnName) || columnName == "DemLayer")
				{
					if (this.DEMLayer == null)
						result.AppendLine(VO3.Properties.Resources.GIS_DEMLAYERREQUIRED);
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "InputFolderPath")
				{
					if (String.IsNullOrEmpty(this.InputFolderPath))
						result.AppendLine(VO3.Properties.Resources.VO3_E_INPUTFOLDERREQUIRED);
				}
				
				return result.ToString().TrimEnd("\r\n".ToCharArray());
			}
		}
		/// <summary>
		/// Method used to perform the LIDAR filtering
		/// </summary>
		/// <returns>True if the LIDAR filtering succeeds, false if it doesnt succeed</returns>
		public bool FilterLidar()
		{
			var success = false;
			// DirectoryInfo throws on a null or empty path, and this line sits outside the try
			// block, so a missing InputFolderPath makes the exception leave the method and IsBusy
			// is never set.
			var inputFolderInfo = new DirectoryInfo(InputFolderPath);
			DirectoryInfo resultFolderInfo;
			var index = 1;
			// Setting busy flag
			IsBusy = true;

			try
			{
				// Checking if the input folder exists
				if (inputFolderInfo.Exists)
				{
					// Building result folder name
					while ((resultFolderInfo = new DirectoryInfo(inputFolderInfo.FullName + Path.DirectorySeparatorChar + "filtered" + index)).Exists)
					{
						index++;
					}

					// Creating output folder
					resultFolderInfo.Create();

					// Iterating through all the text files in the input folder and filtering contents
					foreach (var inputTextFileInfo in inputFolderInfo.GetFiles("*.txt").Distinct())
					{
						// Building output file name
						var outputFilename = resultFolderInfo.FullName + Path.DirectorySeparatorChar + inputTextFileInfo.Name;
						// Building input file name
						var inputFilename = inputTextFileInfo.FullName;

						// Filtering input file contents and writing to the output file
						using (var outputFileWriter = File.CreateText(outputFilename))
						{
							string rowString;
							double x, y, z;

							//Open the File specified by the path
							using (var reader = File.OpenText(inputFilename))
							{
								while ((rowString = reader.ReadLine()) != null)
								{
									// Only single spaces split columns, so tabs, commas or
									// repeated spaces give a column count other than three and the
									// row is dropped.
									var cols = rowString.Split(' ');

									// Keeping the row if it has exactly three columns, the XYZ are actual numbers and Z is close to the DEM value
									if (cols.Length == 3
										&& double.TryParse(cols[0], out x)
										&& double.TryParse(cols[1], out y)
										&& double.TryParse(cols[2], out z))
									{
										// The DEM pixel is looked up again for every kept row, so
										// run time grows with the number of points.
										var demValue = global::GIS.BusinessObjects.GISFunctions.IdentifyPixelValue((DEMLayer.ArcLayer as IRasterLayer).Raster, x, y);
										// The check is strict, so with a threshold of 1.0, a point
										// 0.9 above the DEM is kept and one exactly 1.0 above is
										// dropped; a threshold of zero or less drops every row.
										if (Math.Abs(z - demValue) < Threshold)
										{
											outputFileWriter.WriteLine(rowString);
										}
									}
								}
							}
						}
					}

					// Success is set only after all files are written; a missing input folder
					// returns false without creating anything.
					success = true;
				}
			}
			catch (Exception ex)
			{
				// Any failure is only logged, so the caller sees false and output files written
				// before the failure stay in place.
				Logger.Log.Debug(ex);
			}
			finally
			{
				// Clearing busy flag
				IsBusy = false;
			}

			return success;
		}
	}
}

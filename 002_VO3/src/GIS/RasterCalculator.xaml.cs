/*
 * Raster calculator window where the user builds a text expression from raster layer names and
 * function templates. On OK, each quoted layer name is swapped for its file location. The
 * expression then goes to GISFunctions, which writes a calculated raster at OutputFilePath, and on
 * success that file is added to the map. Insertions from the layer list, the operations list and
 * the buttons all go in at the caret of the expression text box. The window is its own binding
 * source, raises PropertyChanged for Expression and OutputFilePath, and logs exceptions in most
 * handlers instead of throwing.
 */
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using ThirdParty.Logger;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS
{
	/// <summary>
	/// Interaction logic for RasterCalculator.xaml
	/// </summary>
	public partial class RasterCalculator : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Maps each raster layer name, as written in quotes in the expression, to the location
		/// that OK substitutes for it.
		/// </summary>
		private Dictionary<string, string> namePathPair;
		private string _expression = string.Empty;
		public event PropertyChangedEventHandler PropertyChanged;

		public string Expression
		{
			get { return _expression; }
			set { _expression = value; OnPropertyChanged("Expression"); }
		}

		public ObservableCollection<GenericLayer> RasterLayers { get; set; }

		public ICollectionView ComplexOperationsView { get; set; }

		public string OutputFilePath { get; set; }

		/// <summary>
		/// Read on each access, so it follows the active scenario of the main view model.
		/// </summary>
		public GenericMap Map { get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; } }

		/// <summary>
		/// Layer names become dictionary keys; where two rasters share a name, the name maps to the
		/// path of the last one.
		/// </summary>
		public RasterCalculator()
		{
			try
			{
				this.RasterLayers = new ObservableCollection<GenericLayer>();
				this.namePathPair = new Dictionary<string, string>();
				foreach (ImportedLayer layer in this.Map.Layers.OfType<ImportedLayer>())
				{
					// Only imported layers backed by an ArcGIS RasterLayer are listed.
					if (((GenericLayer)layer).ArcLayer is ESRI.ArcGIS.Carto.RasterLayer)
					{
						this.RasterLayers.Add(layer);
						FileInfo rasterInfo = new FileInfo(layer.FilePath.CurrentFilePath);
						// A path with no extension is used as it is. A file with an extension maps
						// to its containing folder, so a layer file elev.tif maps to the folder
						// holding elev.tif.
						this.namePathPair[((GenericLayer)layer).Name] = string.IsNullOrEmpty(rasterInfo.Extension) ? rasterInfo.FullName : rasterInfo.Directory.FullName;
					}
				}
				CreateComplexOperationsList();
				// The output path starts as the current project's directory until the user picks a
				// file.
				this.OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
				this.InitializeComponent();
			}
			catch (Exception e)
			{
				Logger.Log.Debug(e);
			}
		}

		private void bnOK_Click(object sender, RoutedEventArgs e)
		{
			string expr = this.Expression;
			try
			{
				if (string.IsNullOrEmpty(expr))
				{
					MessageBox.Show(Properties.Resources.RASTERCALCULATOR_E_EXPRESSIONEMPTY, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
					return;
				}
				// Replacement works on a local copy, so the expression shown to the user keeps its
				// layer names. Only quoted names are replaced: with layer dem in folder D, "dem" *
				// 2 becomes "D" * 2, while an unquoted dem stays as it is.
				foreach (string layerName in this.namePathPair.Keys)
				{
					expr = expr.Replace("\"" + layerName + "\"", "\"" + this.namePathPair[layerName] + "\"");
				}
				// Nothing is added to the map when the raster function returns false.
				if (global::GIS.BusinessObjects.GISFunctions.CreateCalulatedRasterLayer(expr, this.OutputFilePath))
				{
					this.Map.AddImportedLayer(this.OutputFilePath, this.Map.ArcMap.SpatialReference);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
		}

		private void lbLayers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if ((sender as ListBox).SelectedItem != null)
				{
					// The name is wrapped in double quotes, which is the form the OK handler looks
					// for when substituting paths.
					this.Expression = this.Expression.Insert(this._tbExpression.CaretIndex, "\"" + ((sender as ListBox).SelectedItem as GenericLayer).Name + "\"");
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
		}

		private void lbOperations_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Anything other than a ComplexOperation, including no selection, inserts nothing.
				if ((sender as ListBox).SelectedItem is ComplexOperation)
				{
					this.Expression = this.Expression.Insert(this._tbExpression.CaretIndex, ((sender as ListBox).SelectedItem as ComplexOperation).Command);
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
		}

		private RelayCommand _buttonCommand;
		public ICommand ButtonCommand
		{
			get
			{
				if (this._buttonCommand == null)
				{
					// Created once on first read. The button's CommandParameter text is inserted
					// at the caret, and the command can run only while at least one raster layer
					// is listed.
					this._buttonCommand = new RelayCommand(param => this.ButtonExecute(param.ToString()),
						param => { return this.RasterLayers.Count > 0; });
				}
				return this._buttonCommand;
			}
		}

		private void ButtonExecute(string param)
		{
			try
			{
				this.Expression = this.Expression.Insert(this._tbExpression.CaretIndex, param);
			}
			catch (Exception e)
			{
				Logger.Log.Debug(e);
			}
		}

		private RelayCommand _outputFolder;
		public ICommand OutputFolderCommand
		{
			get
			{
				if (this._outputFolder == null)
				{
					this._outputFolder = new RelayCommand(param => this.OutputFolderExecute());
				}
				return this._outputFolder;
			}
		}

		private void OutputFolderExecute()
		{
			try
			{
				// Replaces the output path with the chosen file and raises the notification by
				// hand, because the auto-property raises nothing itself.
				this.OutputFilePath = FileDialogs.SaveFileDialog(string.Empty, string.Empty);
				OnPropertyChanged("OutputFilePath");
			}
			catch (Exception e)
			{
				Logger.Log.Debug(e);
			}
		}

		private void CreateComplexOperationsList()
		{
			var bag = new List<ComplexOperation>();
			try
			{
				// Each Command is a template with empty argument slots, such as Con(,) for two
				// arguments, that is inserted at the caret for the user to fill in.
				bag.Add(new ComplexOperation("Conditional", "Con", "Con(,)")); // Conditional
				bag.Add(new ComplexOperation("Conditional", "Pick", "Pick(,[])")); // Conditional
				bag.Add(new ComplexOperation("Conditional", "SetNull", "SetNull(,)")); // Conditional

				bag.Add(new ComplexOperation("Math", "Abs", "Abs()")); // Math
				bag.Add(new ComplexOperation("Math", "Exp", "Exp()"));
				bag.Add(new ComplexOperation("Math", "Exp10", "Exp10()"));
				bag.Add(new ComplexOperation("Math", "Exp2", "Exp2()"));
				bag.Add(new ComplexOperation("Math", "Float", "Float()"));
				bag.Add(new ComplexOperation("Math", "Int", "Int()"));
				bag.Add(new ComplexOperation("Math", "Ln", "Ln()"));
				bag.Add(new ComplexOperation("Math", "Log10", "Log10()"));
				bag.Add(new ComplexOperation("Math", "Log2", "Log2()"));
				bag.Add(new ComplexOperation("Math", "Mod", "Mod(,)"));
				bag.Add(new ComplexOperation("Math", "Power", "Power(,)"));
				bag.Add(new ComplexOperation("Math", "RoundDown", "RoundDown()"));
				bag.Add(new ComplexOperation("Math", "RoundUp", "RoundUp()"));
				bag.Add(new ComplexOperation("Math", "Square", "Square()"));
				bag.Add(new ComplexOperation("Math", "SquareRoot", "SquareRoot()"));
				bag.Add(new ComplexOperation("Trigonometric", "ACos", "ACos()")); // Trigonometric
				bag.Add(new ComplexOperation("Trigonometric", "ACosH", "ACosH()"));
				bag.Add(new ComplexOperation("Trigonometric", "ASin", "ASin()"));
				bag.Add(new ComplexOperation("Trigonometric", "ASinH", "ASinH()"));
				bag.Add(new ComplexOperation("Trigonometric", "ATan", "ATan()"));
				bag.Add(new ComplexOperation("Trigonometric", "ATan2", "ATan2(,)"));
				bag.Add(new ComplexOperation("Trigonometric", "ATanH", "ATanH()"));
				bag.Add(new ComplexOperation("Trigonometric", "Cos", "Cos()"));
				bag.Add(new ComplexOperation("Trigonometric", "CosH", "CosH()"));
				bag.Add(new ComplexOperation("Trigonometric", "Sin", "Sin()"));
				bag.Add(new ComplexOperation("Trigonometric", "SinH", "SinH()"));
				bag.Add(new ComplexOperation("Trigonometric", "Tan", "Tan()"));
				bag.Add(new ComplexOperation("Trigonometric", "TanH", "TanH()"));
				bag.Add(new ComplexOperation("Other", "Diff", "Diff(,)")); // Other
				bag.Add(new ComplexOperation("Other", "InList", "InList(,[])"));
				bag.Add(new ComplexOperation("Other", "IsNull", "IsNull()"));
				bag.Add(new ComplexOperation("Other", "Over", "Over(,)"));
				bag.Add(new ComplexOperation("Other", "Test", "Test(,)"));

				// The default view is grouped on the Type property, so entries appear under the
				// Conditional, Math, Trigonometric and Other headings.
				this.ComplexOperationsView = CollectionViewSource.GetDefaultView(bag);
				this.ComplexOperationsView.GroupDescriptions.Add(new PropertyGroupDescription("Type"));
			}
			catch (Exception e)
			{
				Logger.Log.Debug(e);
			}
		}

		public void OnPropertyChanged(string name)
		{
			// The handler is copied to a local so a subscriber removed after the null check cannot
			// lead to a null call.
			var handler = this.PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// Entry in the operations list: Type is its group heading, Operation its name, and Command the
	/// text inserted into the expression.
	/// </summary>
	public class ComplexOperation
	{
		public string Type { get; set; }
		public string Operation { get; set; }
		public string Command { get; set; }

		public ComplexOperation(string type, string operation, string command)
		{
			this.Type = type;
			this.Operation = operation;
			this.Command = command;
		}
	}
}

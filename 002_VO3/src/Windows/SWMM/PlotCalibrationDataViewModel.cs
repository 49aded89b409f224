/*
 * Manages a scenario's observed calibration data and the observed-versus-simulation plot
 * configurations built from it. Add reads a file and appends only the entries whose Name is not
 * already in Scenario.CalibrationData. Remove deletes a passed selection, and the clear command
 * empties CalibrationConfig after a confirmation. Dropping one CalibrationData, or a list of them,
 * creates one CalibrationConfig per item. Each command is created on first access and then cached.
 * Scenario must be set before any command runs or anything is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VALRENO.Common;
using GongSolutions.Wpf.DragDrop;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.Properties;
using ThirdParty.Controls;

namespace VO3.Windows.SWMM
{
  /// <summary>
  /// Model for the PlotCalibrationDataView.xaml
  /// </summary>
  public class PlotCalibrationDataViewModel : ViewModelBase, IDropTarget
  {
    #region Properties

    /// <summary>
    /// Currently opened scenario
    /// </summary>
    public Scenario Scenario
    {
      get;
      set;
    }

    #endregion // Properties

    #region Commands

    #region AddCalibrationFileCommand

    private RelayCommand _addCalibrationFileCommand;

    /// <summary>
    /// Command to add calibration/observed data file
    /// </summary>
    public ICommand AddCalibrationFileCommand
    {
      get
      {
        // The command is created once and the same instance is returned on later reads.
        if (_addCalibrationFileCommand == null)
          _addCalibrationFileCommand = new RelayCommand((param) => AddCalibrationFileExecute());
        return _addCalibrationFileCommand;
      }
    }

    /// <summary>
    /// Called when AddCalibrationFileCommand is executed.
    /// </summary>
    private void AddCalibrationFileExecute()
    {
      string fileName = FileDialogs.OpenFileDialog(SWMMScenarioFactory.GetFileDialogFilter(this.GetType()), string.Empty);
      // A null file name means the dialog was closed without choosing a file, and nothing changes.
      if (fileName != null)
      {
        List<CalibrationData> listOfData = CalibrationData.ReadFile(fileName);
        // A file that yields null or no entries leaves the scenario unchanged.
        if (listOfData == null || listOfData.Count == 0)
        {
          MessageBox.Show("No observed data is found in the given file. Please make sure it's in the right format.", Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
          return;
        }

        int added = 0;
        foreach (CalibrationData data in listOfData)
        {
          // Duplicates are matched by Name with case-sensitive Equals. A name repeated within the
          // same file is added only once, because its first copy is already in the list when the
          // second is checked. For example, a file with A, B and A, where A already exists, adds
          // only B, so added is 1.
          if (Scenario.CalibrationData.Where(cal => cal.Name.Equals(data.Name)).Count() == 0)
          {
            Scenario.CalibrationData.Add(data);
            added++;
          }
        }

        // Zero means every entry in the file was already present by name.
        if (added == 0)
        {
          MessageBox.Show("No new observed data is found in the given file. They are arealy in the list.", Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
          return;
        }
        else
          MessageBox.Show(string.Format("{0} observed data is added.", added), Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);

      }
    }
    #endregion // AddCalibrationFileCommand

    #region RemoveCalibrationFileCommand

    private RelayCommand _removeCalibrationFileCommand;

    /// <summary>
    /// Command to remove calibration/observed data
    /// </summary>
    public ICommand RemoveCalibrationFileCommand
    {
      get
      {
        if (_removeCalibrationFileCommand == null)
          _removeCalibrationFileCommand = new RelayCommand((param) => RemoveCalibrationFileExecute(param));
        return _removeCalibrationFileCommand;
      }
    }

    /// <summary>
    /// Called when RemoveCalibrationFileCommand is executed.
    /// </summary>
    /// <param name="param"></param>
    private void RemoveCalibrationFileExecute(object param)
    {
      // Expects param to be a selection that loses each item as it is removed from
      // Scenario.CalibrationData. The loop always takes list[0] and stops only when the list is
      // empty.
      if (param is IList)
      {
        IList list = param as IList;
        while (list.Count > 0)
          Scenario.CalibrationData.Remove(list[0] as CalibrationData);
      }
    }
    #endregion // RemoveCalibrationFileCommand

    #region RemoveAllConfigCommand

    private RelayCommand _removeAllConfigCommand;

    /// <summary>
    /// Command to remove all observed vs. simulation plots
    /// </summary>
    public ICommand RemoveAllConfigCommand
    {
      get
      {
        if (_removeAllConfigCommand == null)
          _removeAllConfigCommand = new RelayCommand((param) => RemoveAllConfigExecute());
        return _removeAllConfigCommand;
      }
    }

    /// <summary>
    /// Called when RemoveAllConfigCommand is executed.
    /// </summary>
    private void RemoveAllConfigExecute()
    {
      // With no plots there is nothing to clear, so no prompt is shown.
      if (Scenario.CalibrationConfig.Count == 0)
        return;

      // Only Yes clears the plots; No and Cancel both keep them.
      if (MessageBox.Show("Do you want to remove all observed vs. simulation plots?", Application.Current.MainWindow.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
        Scenario.CalibrationConfig.Clear();
    }
    #endregion // RemoveAllConfigCommand
    #endregion // Commands

    #region IDropTarget Members

    /// <summary>
    /// Drag and drop over event hander
    /// </summary>
    /// <param name="dropInfo">Drop information</param>
    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
      // Any drag over the target is shown as a highlighted move, whatever its data.
      dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
      dropInfo.Effects = DragDropEffects.Move;
    }

    /// <summary>
    /// Drop event hander
    /// </summary>
    /// <param name="dropInfo">Drop information</param>
    void IDropTarget.Drop(IDropInfo dropInfo)
    {
      // The list case is checked first; data of any other type is ignored. A new config is added
      // for each item even if that data already has one.
      if (dropInfo.Data is List<CalibrationData>)
      {
        // drop multiple calibration data
        foreach (CalibrationData data in dropInfo.Data as List<CalibrationData>)
          Scenario.CalibrationConfig.Add(new CalibrationConfig(data));
      }
      else if (dropInfo.Data is CalibrationData)
      {
        Scenario.CalibrationConfig.Add(new CalibrationConfig((CalibrationData)dropInfo.Data));
      }
    }

    #endregion
  }
}

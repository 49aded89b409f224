using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.SWMM;
using VO3.Properties;
using ThirdParty.Logger;

namespace VO3.Windows.SWMM
{
  /// <summary>
  /// Logic behind ModelValidationView.xaml
  /// </summary>
  public class ModelValidationViewModel : PaneViewModel
  {
    #region Constructors

    public ModelValidationViewModel()
    {
      // Turns on tracing of binding errors when this pane is created.
      BindingErrorTraceListener.SetTrace();
      this.Title = Resources.MODELVALIDATIONVIEWMODEL_TITLE;
      this.ErrorImagePath = @"pack://application:,,,/VO;component/Images/VO/ERROR.png";
      this.WarningImagePath = @"pack://application:,,,/VO;component/Images/VO/WARNING.png";
    }

    #endregion // Constructors

    #region Properties

    private bool _isCheckGenericFeature;
    /// <summary>
    /// Include the check for generic objects?
    /// </summary>
    public bool IsCheckGenericFeature
    {
      get { return _isCheckGenericFeature; }
      set
      {
        _isCheckGenericFeature = value;
        OnPropertyChanged("IsCheckGenericFeature");
      }
    }

    /// <summary>
    /// Retrieves all the errors and warning in the design
    /// </summary>
    public ICollectionView VALRENOErrorsWarnings
    {
      get;
      private set;
    }

    /// <summary>
    /// Retrieves the number of glyph errors.
    /// </summary>
    public int NumberOfGlyphErrors
    {
      get
      {
        // Both counts read the unfiltered list, so they stay the same when errors or warnings are
        // hidden by the filter.
        if (_valrenoErrors != null)
          return _valrenoErrors.Where((VALRENOErrorWarning error) => { return error.IsError; }).Count();
        else
          return 0;
      }
    }

    /// <summary>
    /// Retrieves the number of glyph warnings.
    /// </summary>
    public int NumberOfGlyphWarnings
    {
      get
      {
        if (_valrenoErrors != null)
          return _valrenoErrors.Where((VALRENOErrorWarning error) => { return !error.IsError; }).Count();
        else
          return 0;
      }
    }


    /// <summary>
    /// Retrieves the path of the error image
    /// </summary>
    public string ErrorImagePath
    {
      get;
      private set;
    }

    /// <summary>
    /// Retrieves the path of the warning image
    /// </summary>
    public string WarningImagePath
    {
      get;
      private set;
    }

    /// <summary>
    /// Null until the first validation, which is why the counts return 0 before then.
    /// </summary>
    private IList<VALRENOErrorWarning> _valrenoErrors;

    #region Selected

    public VALRENOErrorWarning SelectedWarning
    {
      get;
      set;
    }

    #endregion // Selected

    #region Filter

    private bool _includeErrors = true;
    public bool IncludeErrors
    {
      get
      {
        return _includeErrors;
      }
      set
      {
        _includeErrors = value;
        // Setting Filter again makes the view refresh with the new flag; before the first
        // validation VALRENOErrorsWarnings is null, so only the flag is stored until Validate runs.
        if (this.VALRENOErrorsWarnings != null)
          this.VALRENOErrorsWarnings.Filter = new Predicate<object>(VALRENOErrorsFilter);
      }
    }

    private bool _includeWarnings = true;
    public bool IncludeWarnings
    {
      get
      {
        return _includeWarnings;
      }
      set
      {
        _includeWarnings = value;
        if (this.VALRENOErrorsWarnings != null)
          this.VALRENOErrorsWarnings.Filter = new Predicate<object>(VALRENOErrorsFilter);
      }
    }
    #endregion // Filter
    #endregion // Properties

    #region Commands

    #region DataGridLeftDoubleClickCommand

    private RelayCommand _dataGridLeftDoubleClickCommand;

    /// <summary>
    /// Returns a command that does a left double click in datagrid
    /// </summary>
    public ICommand DataGridLeftDoubleClickCommand
    {
      get
      {
        if (_dataGridLeftDoubleClickCommand == null)
          _dataGridLeftDoubleClickCommand = new RelayCommand((param) => DataGridLeftDoubleClickExecute());
        return _dataGridLeftDoubleClickCommand;
      }
    }

    /// <summary>
    /// Called when CCommand is executed. Do a left double click in datagrid
    /// </summary>
    private void DataGridLeftDoubleClickExecute()
    {
      try
      {
        // Zooms only when a row is selected and a scenario view is active; errors while zooming
        // are logged, not shown.
        if (this.SelectedWarning != null && VO3MainViewModel.Singleton.ActiveScenarioMainViewModel != null)
        {
          VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.SelectGlyphAndZoomIn(this.SelectedWarning.Glyph);
        }
      }
      catch (Exception ex)
      {
        Logger.Log.Debug(ex);
      }
    }
    #endregion // DataGridLeftDoubleClickCommand

    #region ValidateCommand

    private RelayCommand _validateCommand;

    /// <summary>
    /// Returns a command that validates the design and retrieves all the errors and warnings.
    /// </summary>
    public ICommand ValidateCommand
    {
      get
      {
        if (_validateCommand == null)
          _validateCommand = new RelayCommand((param) => ValidateExecute());
        return _validateCommand;
      }
    }

    /// <summary>
    /// Called when CCommand is executed. Validate the design and show the validation messages
    /// </summary>
    private void ValidateExecute()
    {
      _valrenoErrors = new List<VALRENOErrorWarning>();

      // A new view is built on each run; the filter must be set again on it, and all bound
      // properties are raised so the grid, checkboxes and counts rebind.
      _valrenoErrors = Scenario.ActiveScenario.GetGlyphErrorsWarnings(this.IsCheckGenericFeature).ToList();
      this.VALRENOErrorsWarnings = new ListCollectionView(_valrenoErrors.ToList());
      this.VALRENOErrorsWarnings.Filter = new Predicate<object>(VALRENOErrorsFilter);
      OnPropertyChanged("VALRENOErrorsWarnings");
      OnPropertyChanged("IncludeErrors");
      OnPropertyChanged("IncludeWarnings");
      OnPropertyChanged("NumberOfGlyphErrors");
      OnPropertyChanged("NumberOfGlyphWarnings");
    }
    #endregion // ValidateCommand

    private bool VALRENOErrorsFilter(object value)
    {
      VALRENOErrorWarning warning = value as VALRENOErrorWarning;
      // An entry shows when its kind is included; with both flags off the list is empty.
      return (IncludeErrors && warning.IsError) || (IncludeWarnings && !warning.IsError);
    }
    #endregion // Commands
  }
}

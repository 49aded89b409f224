/*
 * Keeps a filtered list of the current scenario's validation errors and warnings for a pane. Every
 * 2.5 seconds a background task replaces _valrenoErrors with a fresh copy. A continuation on the
 * UI thread then wraps a snapshot of it in a new ListCollectionView, filtered by three include
 * flags, and raises change notifications. The per-category counts read _valrenoErrors directly.
 * Double-clicking an entry that belongs to a glyph selects and zooms to that glyph in the active
 * scenario.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using VALRENO.Common;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Schema;
using VO3.Properties;

namespace VO3
{
	public class ErrorListViewModel : PaneViewModel
	{
		#region Fields
		private DispatcherTimer _timer = new DispatcherTimer();
		private EventHandler _timerTickEventHandler;
		private IList<VALRENOErrorWarning> _valrenoErrors;
		public ICollectionView VALRENOErrors { get; private set; }
		private bool _includeScenarioErrors = true, _includeGlyphErrors = true, _includeGlyphWarnings = true;
		private RelayCommand _dataGridDoubleClickCommand;
		#endregion

		#region Constructors
		public ErrorListViewModel()
		{
			Title = Resources.ERRORLISTVIEWMODEL_TITLE;
			IconSource = new Uri("/VO;component/Images/VO/Warning.png", UriKind.RelativeOrAbsolute);

			InitializeTimer();
			VO3MainViewModel.Singleton.ErrorListViewModel = this;
			// Fills _valrenoErrors synchronously so the counts are valid before the first background
			// refresh finishes.
			GetViewModelErrors();
			RefreshVALRENOErrors(null, null);
		}
		#endregion

		#region Properties

		/// <summary>
		/// The three counts split the list into disjoint categories: a null Glyph is a scenario
		/// item whatever its IsError, and otherwise IsError decides. For example, 2 scenario items,
		/// 3 glyph errors and 1 glyph warning give 2, 3 and 1.
		/// </summary>
		public int NumberOfScenarioErrors
		{
			get { return _valrenoErrors.Where(error => error.Glyph == null).Count(); }
		}

		public int NumberOfGlyphErrors
		{
			get { return _valrenoErrors.Where(error => error.Glyph != null && error.IsError).Count(); }

		}

		public int NumberOfGlyphWarnings
		{
			get { return _valrenoErrors.Where(error => error.Glyph != null && !error.IsError).Count(); }

		}

		public bool IncludeScenarioErrors
		{
			get { return _includeScenarioErrors; }
			// Reassigning Filter makes the view re-filter at once. The setter raises no
			// notification itself; the next refresh tick raises it.
			set
			{
				_includeScenarioErrors = value;
				VALRENOErrors.Filter = VALRENOErrorsFilter;
			}
		}

		public bool IncludeGlyphErrors
		{
			get { return _includeGlyphErrors; }
			set
			{
				_includeGlyphErrors = value;
				VALRENOErrors.Filter = VALRENOErrorsFilter;
			}
		}


		public bool IncludeGlyphWarnings
		{
			get { return _includeGlyphWarnings; }
			set
			{
				_includeGlyphWarnings = value;
				VALRENOErrors.Filter = VALRENOErrorsFilter;
			}
		}

		public VALRENOErrorWarning SelectedError { get; set; }
		#endregion

		#region Private Methods
		/// <summary>
		/// The continuation uses default options, so it runs after every fetch whatever
		/// GetViewModelErrors returned. Building a new view from a ToList copy leaves the bound
		/// view unaffected by later replacements of _valrenoErrors.
		/// </summary>
		private void RefreshVALRENOErrors(object sender, EventArgs args)
		{
			TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
			var token = Task.Factory.CancellationToken;
			Task.Factory.StartNew(() => GetViewModelErrors())
				.ContinueWith(task2 => //note we need to set GUI-accessed properties on GUI thread.  Use ContinueWith() for this.
					{
						//this needs to be after the GetViewModelErrors so that errors exist
						VALRENOErrors = new ListCollectionView(_valrenoErrors.ToList());
						VALRENOErrors.Filter = VALRENOErrorsFilter;
						OnPropertyChanged("VALRENOErrors");
						OnPropertyChanged("IncludeScenarioErrors");
						OnPropertyChanged("IncludeGlyphErrors");
						OnPropertyChanged("IncludeGlyphWarnings");
						OnPropertyChanged("NumberOfScenarioErrors");
						OnPropertyChanged("NumberOfGlyphErrors");
						OnPropertyChanged("NumberOfGlyphWarnings");
					}, token, TaskContinuationOptions.None, scheduler);
		}
		#endregion

		#region Command Properties
		public ICommand DataGridDoubleClickCommand
		{
			get
			{
				if (_dataGridDoubleClickCommand == null)
				{
					// The command parameter is ignored; execution relies on SelectedError.
					_dataGridDoubleClickCommand = new RelayCommand(param => this.DataGridDoubleClickExecute());
				}

				return _dataGridDoubleClickCommand;
			}
		}
		#endregion

		#region Command Methods
		private void DataGridDoubleClickExecute()
		{
			try
			{
				ScenarioMainViewModel scenarioViewModel = VO3MainViewModel.Singleton.ActiveScenarioMainViewModel;
				// Scenario-level entries have no glyph, so double-clicking them does nothing, as
				// it also does when no scenario view is active.
				if (SelectedError != null && SelectedError.Glyph != null && scenarioViewModel != null)
				{
					scenarioViewModel.SelectGlyphAndZoomIn(SelectedError.Glyph);
					
				}
			}
			catch (Exception exc)
			{
				Logger.Log.Debug(exc);

			}
		}
		#endregion

		#region Timer
		private void InitializeTimer()
		{
			// The timer ticks on the dispatcher thread, so FromCurrentSynchronizationContext in
			// RefreshVALRENOErrors gets the UI context.
			_timer.Interval = TimeSpan.FromMilliseconds(2500);
			_timerTickEventHandler = new EventHandler(RefreshVALRENOErrors);
			
			_timer.Tick += _timerTickEventHandler;
			_timer.IsEnabled = true;
			_timer.Start();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns true only when at least one error or warning was found; with no scenario the
		/// list becomes empty.
		/// </summary>
		public bool GetViewModelErrors()
		{
			try
			{
				if (VO3MainViewModel.Singleton.ScenarioExists)
				{
					_valrenoErrors = new List<VALRENOErrorWarning>(VO3MainViewModel.Singleton.CurrentScenario.GetVALRENOErrorsWarnings());
				}
				else
				{
					_valrenoErrors = new List<VALRENOErrorWarning>();
				}

				return _valrenoErrors.Count() > 0;
			}
			catch (Exception)
			{
				
				
			}
			// On failure _valrenoErrors keeps its previous contents.
			return false;
		}

		/// <summary>
		/// Fetches the scenario's list afresh instead of using the cached one, and counts only
		/// items with IsError, so warnings alone give false.
		/// </summary>
		public bool HasErrors(Scenario scenario)
		{
			return scenario.GetVALRENOErrorsWarnings().Where(item => item.IsError).Count() > 0;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// An item is shown if it matches any enabled category. For example, with
		/// IncludeGlyphErrors off and IncludeGlyphWarnings on, a glyph item with IsError true is
		/// hidden and one with IsError false is shown.
		/// </summary>
		private bool VALRENOErrorsFilter(object value)
		{
			VALRENOErrorWarning VALRENOError = value as VALRENOErrorWarning;
			return (IncludeScenarioErrors && VALRENOError.Glyph == null) ||
				   (IncludeGlyphErrors && VALRENOError.Glyph != null && VALRENOError.IsError) ||
				   (IncludeGlyphWarnings && VALRENOError.Glyph != null && !VALRENOError.IsError);
		}
		#endregion
	}
}

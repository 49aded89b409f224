/*
 * Backs a rain group editor that lists a Rain's input files and tracks the selected one. It
 * exposes that file's data values as a time series for a chart. Users can add, replace, delete,
 * reorder by drag and drop, and export files to CSV. Subclasses supply the chart's points, axis
 * type, labels and title, and decide how new and replacement files are built. Deleting, dropping
 * and construction renumber the list so that each InputFile.Index runs 1 to n in list order, and
 * adding sets Index to the new count. The selected file's PropertyChanged subscription is held in
 * a field and removed when the selection changes and on Dispose.
 */
using VALRENO.Common;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.Properties;
using ZedGraph;
using ThirdParty.Controls;
using ThirdParty.Logger;

namespace VO3.Windows.RainGaugeManagement
{
    public abstract class RaingroupEditorViewModel : ViewModelBase, IDropTarget, IDisposable
    {
        #region Fields

        /// <summary>
        /// Holds the handler currently attached to the selected file's PropertyChanged, so the same
        /// delegate can be removed when the selection changes or the view model is disposed.
        /// </summary>
        PropertyChangedEventHandler _lastPropertyChangedEventHandler = null;

        InputFile _selectedInputFile;
        List<DataValue> _timeSeriesCollection;

        ICommand _addInputFile;
        ICommand _replaceInputFile;
        ICommand _deleteInputFile;
        ICommand _exportToCSV;

        #endregion

        #region Abstract Properies

        /// <summary>
        /// Chart inputs supplied by the subclass; the SWMM subclass builds PointList from
        /// TimeSeriesCollection.
        /// </summary>
        public abstract IPointList PointList { get; }
        public abstract AxisType AxisType { get; }
        public abstract string XAxisLabel { get; }
        public abstract string YAxisLabel { get; }
        public abstract string Title { get; }

        #endregion

        #region Properties

        /// <summary>
        /// The Rain whose InputFiles this editor changes; the constructor sets it, and it must be
        /// non-null before renumbering, adding, deleting or dropping.
        /// </summary>
        public Rain Rain { get; set; }
        
        public InputFile SelectedInputFile
        {
            get { return _selectedInputFile; }
            set
            {
                // Reselecting the same file returns early, so no notification is raised and the
                // handler is not attached twice.
                if (_selectedInputFile == value)
                    return;

                #region Update Event Handler

                // The stored handler always belongs to the previous file, which is still in
                // _selectedInputFile here, so it is detached before the field is overwritten.
                if (_lastPropertyChangedEventHandler != null)
                {
                    _selectedInputFile.PropertyChanged -= _lastPropertyChangedEventHandler;
                    _lastPropertyChangedEventHandler = null;
                }

                #endregion

                _selectedInputFile = value;
                OnPropertyChanged("SelectedInputFile");

                if (_selectedInputFile != null)
                {
                    TimeSeriesCollection = _selectedInputFile.DataValues;

                    #region Apply Event Handler

                    // handling the event when selected input file's properties change.
                    _selectedInputFile.PropertyChanged += _lastPropertyChangedEventHandler = new PropertyChangedEventHandler(SelectedInputFile_PropertyChanged);
                    #endregion

                }
                else
                    TimeSeriesCollection = null;
            }
        }

        public List<DataValue> TimeSeriesCollection
        {
            get { return _timeSeriesCollection; }
            set
            {
                // This is a reference comparison: assigning the same list instance raises no
                // notification, so a view refreshes only when a different list is set.
                if (_timeSeriesCollection == value)
                    return;

                _timeSeriesCollection = value;
                OnPropertyChanged("TimeSeriesCollection");
            }
        }

        public ICommand AddInputFile
        {
            get
            {
                if (_addInputFile == null)
                {
                    // The command passes no file, so the base method does nothing; a subclass
                    // override has to create the file.
                    _addInputFile = new RelayCommand(param => this.AddInputFileExecute());
                }

                return _addInputFile;
            }
        }

        /// <summary>
        /// Appends the file, selects it and sets its Index to the new count, which is its 1-based
        /// position because it went last; a null argument is ignored.
        /// </summary>
        public virtual void AddInputFileExecute(InputFile inputfile = null)
        {
            if (inputfile != null)
            {
                this.Rain.InputFiles.Add(inputfile);
                SelectedInputFile = inputfile;
                this.SelectedInputFile.Index = this.Rain.InputFiles.Count;
            }
        }

        public ICommand ReplaceInputFile
        {
            get
            {
                if (_replaceInputFile == null)
                {
                    // The command is enabled only for a non-null parameter; a parameter that is
                    // not an InputFile reaches the execute method as null.
                    _replaceInputFile = new RelayCommand(param => this.ReplaceInputFileExecute(param as InputFile), param => param != null);
                }

                return _replaceInputFile;
            }
        }

        public abstract void ReplaceInputFileExecute(InputFile inputfile);

        public ICommand DeleteInputFile
        {
            get
            {
                if (_deleteInputFile == null)
                {
                    // The command is enabled only when the parameter is a non-empty IList, such as
                    // a multi-selection.
                    _deleteInputFile = new RelayCommand(param => this.DeleteInputFileExecute(param as IList),
                        param => (param is IList && (param as IList).Count > 0));
                }

                return _deleteInputFile;
            }
        }

        /// <summary>
        /// Asks for confirmation, with No as the default button. On Yes it removes every InputFile
        /// in the list, skips other item types and renumbers the remaining files.
        /// </summary>
        public virtual void DeleteInputFileExecute(IList inputfiles)
        {
            var result = MessageBox.Show(Resources.VO3_Q_DELETESTORM, Resources.RAINGROUPEDITOR_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

            if (result == MessageBoxResult.Yes)
            {
                // ToList copies the items first, so removing from Rain.InputFiles does not alter
                // the sequence being enumerated if the passed list tracks that collection.
                foreach (var inputfile in inputfiles.OfType<InputFile>().ToList())
                {
                    this.Rain.InputFiles.Remove(inputfile);
                }

                ReindexInputFiles();
            }
        }

        public ICommand ExportToCSV
        {
            get
            {
                if (_exportToCSV == null)
                {
                    _exportToCSV = new RelayCommand(param => this.ExportToCSVExecute(param as IList),
                        param => (param is IList && (param as IList).Count > 0));
                }

                return _exportToCSV;
            }
        }

        /// <summary>
        /// Writes the given files side by side, with two columns (time, value) per file and one row
        /// per sample position. Any exception, from the dialog or from writing, is logged and shown
        /// in a message box.
        /// </summary>
        public virtual void ExportToCSVExecute(IList inputfiles)
        {
            try
            {
                string filename;
                // When the dialog returns null or empty, nothing is written.
                if (!String.IsNullOrEmpty(filename = FileDialogs.SaveFileDialog("CSV Files (*.csv)|*.csv")))
                {
                    // Passing false overwrites an existing file.
                    using (var sw = new System.IO.StreamWriter(filename, false))
                    {
                        var sb = new StringBuilder();
                        // Header line
                        foreach (var inputfile in inputfiles.OfType<InputFile>())
                        {
                            var name = inputfile.Name;
                            sb.AppendFormat("{0}, {1},", name + "- Time", name + "- Value");
                        }
                        sw.WriteLine(sb);
                        
                        // create the list of values for export
                        var values = inputfiles.OfType<InputFile>().Select(item => item.DataValues).ToList();

                        // index is the sample position, and alldone stays true only when no file
                        // has a sample at index, which ends the loop. Example: files with 3 and 1
                        // samples fill rows 0 to 2, and the second file's cells are empty on rows
                        // 1 and 2.
                        bool alldone = false;
                        int index = 0;
                        while(!alldone)
                        {
                            alldone = true;
                            sb.Clear();
                            foreach (var item in values)
                            {
                                string time = "";
                                string value = "";

                                if (index < item.Count)
                                {
                                    // Uses a fixed 24-hour format, so every time cell has the same
                                    // shape.
                                    time = item[index].DateTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    value = item[index].Value.ToString("");
                                    alldone = false;
                                }
                                sb.AppendFormat("{0}, {1},", time, value);
                            }
                            sw.WriteLine(sb);
                            index++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                MessageBox.Show(ex.Message, Resources.RAINGROUPEDITOR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        #endregion

        #region Constructor

        /// <summary>
        /// Renumbers at once, so Index values are 1-based and contiguous whatever values the loaded
        /// files carried.
        /// </summary>
        protected RaingroupEditorViewModel(Rain rain)
        {
            Rain = rain;
            ReindexInputFiles();
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Any property change on the selected file re-reads DataValues; TimeSeriesCollection
        /// notifies only if that returns a different list instance.
        /// </summary>
        private void SelectedInputFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TimeSeriesCollection = _selectedInputFile == null ? null : _selectedInputFile.DataValues;
        }

        #endregion

        #region IDisposable
        
        /// <summary>
        /// Detaches the selection handler, so the selected file's event no longer references this
        /// view model.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_lastPropertyChangedEventHandler != null && _selectedInputFile != null)
            {
                _selectedInputFile.PropertyChanged -= _lastPropertyChangedEventHandler;
                _lastPropertyChangedEventHandler = null;
            }
        }
        #endregion

        #region Privates

        /// <summary>
        /// Assigns 1, 2, 3 and so on in current list order; it runs after construction, deletion
        /// and each drop.
        /// </summary>
        private void ReindexInputFiles()
        {
            int i = 1;
            foreach (var item in this.Rain.InputFiles)
                item.Index = i++;

        }

        #endregion

        #region IDropTarget Support

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // A drop is allowed only for an InputFile and not onto itself; anything else shows no
            // drop effect.
            if (dropInfo.Data is InputFile && dropInfo.Data != dropInfo.TargetItem)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Data that is not in this Rain's list gives index -1 and is ignored.
            int oldIndex = this.Rain.InputFiles.IndexOf(dropInfo.Data as InputFile);
            if (oldIndex < 0) return;
            int newIndex = dropInfo.InsertIndex;
            // InsertIndex counts positions before the item is lifted out, so a downward move
            // shifts it back by one. Example: with four files, dragging index 0 to insert position
            // 3 gives newIndex 2, which is just before the last file after removal. Math.Min turns
            // an insert past the end into Count - 1.
            if (oldIndex < newIndex)
                newIndex--;
            this.Rain.InputFiles.Move(oldIndex, Math.Min(newIndex, this.Rain.InputFiles.Count - 1));
            ReindexInputFiles();
        }
                #endregion
    }
}

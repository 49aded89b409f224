/*
 * Gives the _grid a context menu with the standard Copy and a custom Paste. The Paste wraps the
 * standard paste between DisableCalculatingABC and EnableCalculatingABC on the IDFCurveDataPair
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using StormLibrary.BusinessObjects;
using VALRENO.Common;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for IDFCurveDataPairControl.xaml
    /// </summary>
    public partial class IDFCurveDataPairControl : UserControl
    {
        public IDFCurveDataPairControl()
        {
            InitializeComponent();
            _grid.ContextMenu = new ContextMenu();
            _grid.ContextMenu.Items.Add(new MenuItem() { Header = "Copy", Command = ApplicationCommands.Copy, CommandTarget = _grid });
            // Reading PasteCommand here creates its RelayCommand lazily.
            _grid.ContextMenu.Items.Add(new MenuItem() { Header = "Paste", Command = this.PasteCommand, CommandTarget = _grid });
        }

        #region Data

        RelayCommand _pasteCommand;

        #endregion // Data

        #region Public Methods

        public ICommand PasteCommand
        {
            get
            {
                if (_pasteCommand == null)
                    _pasteCommand = new RelayCommand(param => PasteExecute(param), param => PasteCanExecute());
                return _pasteCommand;
            }
        }

        public void PasteExecute(object param)
        {
            IDFCurveDataPair idfCurveDataPair = DataContext as IDFCurveDataPair;
            // Without an IDFCurveDataPair DataContext, the command does nothing, not even a plain
            // paste.
            if (idfCurveDataPair == null)
                return;
            idfCurveDataPair.DisableCalculatingABC();
            // With a null target, the routed Paste runs on the element that has keyboard focus,
            // between the disable and enable calls.
            ApplicationCommands.Paste.Execute(null, null);
            idfCurveDataPair.EnableCalculatingABC();
        }

        public bool PasteCanExecute()
        {
            // Enablement follows whether the standard Paste can run on the focused element.
            return ApplicationCommands.Paste.CanExecute(null, null);
        }

        #endregion
    }
}

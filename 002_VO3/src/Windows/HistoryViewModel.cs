/*
 * Exposes the undo and redo lists of one UndoRedo object to the history window and lets the user
 * jump back or forward to a chosen command. ActiveUndoRedo is the source of both lists; replacing
 * it clears the selections and announces that the lists changed. At most one of
 * SelectedUndoCommand and SelectedRedoCommand is non-null, because setting either one clears the
 * other. UndoToSelectedCommand and RedoToSelectedCommand pass the selection to UndoRedoToCommand.
 * The Undo All and Redo All commands reuse them after selecting an end of the relevant list.
 */
namespace VO3.Windows
{
    #region Using Directives
    using System.Collections.ObjectModel;
    using VALRENO;
    using VALRENO.Common;
    using System.Windows.Input;
    using VO3.BusinessObjects;
    #endregion

    /// <summary>
    /// The history view model.
    /// </summary>
    internal class HistoryViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// The _selected undo command.
        /// </summary>
        private VALRENOCommand _selectedUndoCommand;

        /// <summary>
        /// The _selected redo command.
        /// </summary>
        private VALRENOCommand _selectedRedoCommand;

        /// <summary>
        /// The _active undo redo.
        /// </summary>
        public UndoRedo _activeUndoRedo;

        /// <summary>
        /// Both all-commands are created on first access. Their can-execute checks read
        /// ActiveUndoRedo each time they are queried.
        /// </summary>
        private RelayCommand _glyphUndoAllCommand = null;

        private RelayCommand _glyphRedoAllCommand = null;
        #endregion

        #region Properties

        /// <summary>
        /// Gets UndoCommands.
        /// </summary>
        public ObservableCollection<VALRENOCommand> UndoCommands
        {
            get
            {
                // Returns null when no UndoRedo is attached, so the bound list shows nothing;
                // RedoCommands follows the same rule.
                if (this.ActiveUndoRedo == null)
                {
                    return null;
                }

                return this.ActiveUndoRedo.UndoCommands;
            }
        }

        /// <summary>
        /// Gets RedoCommands.
        /// </summary>
        public ObservableCollection<VALRENOCommand> RedoCommands
        {
            get
            {
                if (this.ActiveUndoRedo == null)
                {
                    return null;
                }

                return this.ActiveUndoRedo.RedoCommands;
            }
        }

        /// <summary>
        /// Gets or sets SelectedUndoCommand.
        /// </summary>
        public VALRENOCommand SelectedUndoCommand
        {
            get { return this._selectedUndoCommand; }
            set
            {
                if (this._selectedUndoCommand == value)
                {
                    return;
                }

                this._selectedUndoCommand = value;

                // Keeps the two selections exclusive: choosing an undo entry drops any redo
                // selection. The nested setter sees this field already set, so it clears only its
                // own field and does not call back here.
                if (this._selectedUndoCommand != null && this._selectedRedoCommand != null)
                {
                    this.SelectedRedoCommand = null;
                }

                this.OnPropertyChanged("SelectedUndoCommand");
            }
        }

        /// <summary>
        /// Gets or sets SelectedRedoCommand.
        /// </summary>
        public VALRENOCommand SelectedRedoCommand
        {
            get { return this._selectedRedoCommand; }
            set
            {
                // Unlike SelectedUndoCommand, this setter has no equality check, so assigning the
                // same value raises the notification again.
                this._selectedRedoCommand = value;

                if (this._selectedRedoCommand != null && this._selectedUndoCommand != null)
                {
                    this.SelectedUndoCommand = null;
                }

                this.OnPropertyChanged("SelectedRedoCommand");
            }
        }

        /// <summary>
        /// Gets or sets ActiveUndoRedo.
        /// </summary>
        public UndoRedo ActiveUndoRedo
        {
            get { return this._activeUndoRedo; }
            set
            {
                if (this._activeUndoRedo == value)
                {
                    return;
                }

                this._activeUndoRedo = value;

                // Both selections belonged to the previous lists, so they are dropped before the
                // lists are announced as changed.
                this.SelectedUndoCommand = null;
                this.SelectedRedoCommand = null;
                this.OnPropertyChanged("ActiveUndoRedo");
                // UndoCommands and RedoCommands are computed from ActiveUndoRedo, so bindings must
                // be told to read them again.
                this.OnPropertyChanged("UndoCommands");
                this.OnPropertyChanged("RedoCommands");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// undo command.
        /// </summary>
        public ICommand UndoAllCommand
        {
            get
            {
                if (this._glyphUndoAllCommand == null)
                {
                    this._glyphUndoAllCommand = new RelayCommand(
                        param => GlyphUndoAllExecute(),
                        param => GlyphUndoAllCanExecute()
                        );
                }

                return this._glyphUndoAllCommand;
            }
        }

        private void GlyphUndoAllExecute()
        {
            // Checked again here because Execute can be called directly, without the can-execute
            // test.
            if (GlyphUndoAllCanExecute())
            {
                // Selects the first entry of the undo list as the target, then undoes up to it.
                SelectedUndoCommand = ActiveUndoRedo.UndoCommands[0];
                UndoToSelectedCommand();                
            }
        }

        private bool GlyphUndoAllCanExecute()
        {
            return ActiveUndoRedo != null && ActiveUndoRedo.UndoCommands.Count > 0;
        }

        public ICommand RedoAllCommand
        {
            get
            {
                if (this._glyphRedoAllCommand == null)
                {
                    this._glyphRedoAllCommand = new RelayCommand(
                        param => GlyphRedoAllExecute(),
                        param => GlyphRedoAllCanExecute()
                        );
                }

                return this._glyphRedoAllCommand;
            }
        }

        private void GlyphRedoAllExecute()
        {
            if (GlyphRedoAllCanExecute())
            {
                // Targets the last entry of the redo list, the opposite end from the one Undo All
                // picks.
                SelectedRedoCommand = ActiveUndoRedo.RedoCommands[ActiveUndoRedo.RedoCommands.Count - 1];
                RedoToSelectedCommand();
            }
        }

        private bool GlyphRedoAllCanExecute()
        {
            return ActiveUndoRedo != null && ActiveUndoRedo.RedoCommands.Count > 0;
        }        

        /// <summary>
        /// Undo to selected command.
        /// </summary>
        public void UndoToSelectedCommand()
        {
            if (this.ActiveUndoRedo != null)
            {
                VALRENOCommand selectedCommand = this.SelectedUndoCommand;
                if (selectedCommand != null)
                {
                    this.ActiveUndoRedo.UndoRedoToCommand(selectedCommand);
                    // The command just undone becomes the redo selection, which clears the undo
                    // selection through the setter. Nothing happens when no command is selected.
                    this.SelectedRedoCommand = selectedCommand;
                }
            }
        }

        /// <summary>
        /// Redo to select command.
        /// </summary>
        public void RedoToSelectedCommand()
        {
            if (this.ActiveUndoRedo != null)
            {
                VALRENOCommand selectedCommand = this.SelectedRedoCommand;
                if (selectedCommand != null)
                {
                    this.ActiveUndoRedo.UndoRedoToCommand(selectedCommand);
                    // Mirrors the undo case: the redone command becomes the undo selection, and
                    // the redo selection is cleared.
                    this.SelectedUndoCommand = selectedCommand;
                }
            }
        }
        #endregion
    }
}

namespace ThirdParty.Controls
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    #endregion

    /// <summary>
    /// DataGrid that pastes clipboard rows into its cells (ApplicationCommands.Paste) and stops
    /// offering a new row once MaxRows rows are held.
    /// </summary>
    public class VALRENODataGrid : DataGrid
    {
        #region Private Members

        private int? _maxRows;

        #endregion

        #region Constructors

        static VALRENODataGrid()
        {
            // DataGrid's own coercion (read-only, disabled, view cannot add) runs first.
            CoerceValueCallback baseCoerce = CanUserAddRowsProperty.GetMetadata(typeof(DataGrid)).CoerceValueCallback;
            CanUserAddRowsProperty.OverrideMetadata(typeof(VALRENODataGrid),
                new FrameworkPropertyMetadata(true, null, (d, value) => OnCoerceCanUserAddRows(d, baseCoerce == null ? value : baseCoerce(d, value))));
        }

        public VALRENODataGrid()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Most rows a user may add up to; null, zero or less sets no limit.
        /// </summary>
        public int? MaxRows
        {
            get { return _maxRows; }
            set
            {
                _maxRows = value;
                CoerceValue(CanUserAddRowsProperty);
            }
        }

        #endregion

        #region Row Limit

        private int RowCount
        {
            get { return Items.Count - (Items.Contains(CollectionView.NewItemPlaceholder) ? 1 : 0); }
        }

        private static object OnCoerceCanUserAddRows(DependencyObject d, object value)
        {
            VALRENODataGrid grid = (VALRENODataGrid)d;
            if ((bool)value && grid._maxRows.HasValue && grid._maxRows.Value > 0 && grid.RowCount >= grid._maxRows.Value)
            {
                return false;
            }
            return value;
        }

        /// <summary>
        /// The placeholder row may not change while a new row is being added, so the limit is
        /// checked again once the grid is idle.
        /// </summary>
        private void RecheckRowLimit()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                IEditableCollectionView view = Items as IEditableCollectionView;
                if (view == null || !view.IsAddingNew)
                {
                    CoerceValue(CanUserAddRowsProperty);
                }
            }));
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (_maxRows.HasValue)
            {
                RecheckRowLimit();
            }
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            if (_maxRows.HasValue)
            {
                RecheckRowLimit();
            }
        }

        #endregion

        #region Paste

        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly && Clipboard.ContainsText();
            e.Handled = true;
        }

        /// <summary>
        /// Pastes the clipboard rows from the current cell on, one row per item, one column per
        /// tab-separated value. Rows and columns past the end of the grid are left out.
        /// </summary>
        protected virtual void OnExecutedPaste(object sender, ExecutedRoutedEventArgs e)
        {
            List<string[]> rows = ClipboardHelper.ParseClipboardData();
            int firstRow = Math.Max(Items.IndexOf(CurrentItem), 0);
            int firstColumn = CurrentColumn == null ? 0 : CurrentColumn.DisplayIndex;

            for (int i = 0; i < rows.Count && firstRow + i < Items.Count; i++)
            {
                object item = Items[firstRow + i];
                if (item == CollectionView.NewItemPlaceholder)
                {
                    break;
                }
                for (int j = 0; j < rows[i].Length && firstColumn + j < Columns.Count; j++)
                {
                    DataGridColumn column = ColumnFromDisplayIndex(firstColumn + j);
                    if (!column.IsReadOnly)
                    {
                        column.OnPastingCellClipboardContent(item, rows[i][j]);
                    }
                }
            }
            e.Handled = true;
        }

        #endregion
    }
}

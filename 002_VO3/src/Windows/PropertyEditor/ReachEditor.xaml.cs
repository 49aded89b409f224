/*
 * A window for moving a Reach's upstream glyphs between a headwater list and a distributed list by
 * drag and drop, and for reordering them inside a list. A left mouse press in either list records
 * the drag source, the click point and the item under it. MouseDrag starts a Move drag once the
 * cursor leaves the threshold rectangle. Each drop handler calls UpdateListBox, passing the other
 * list as source and itself as target. Moves between lists keep SourceGlyph.Sources, which holds
 * the ids shown in the distributed list, in step and raise change notifications for both source
 * views.
 */
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThirdParty.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Qualhymo.Commands;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for ReachEditor.xaml
    /// </summary>
    public partial class ReachEditor : Window
    {
        ThirdParty.Controls.EnhancedListBox _dragSource;        //Source of the dragged Glyph
        /// <summary>
        /// Only one list keeps a selection at a time: pressing in the other list clears this one's
        /// selection first.
        /// </summary>
        ThirdParty.Controls.EnhancedListBox _changedListbox;    //Holds the listbox which selection has been changed lastly
        /// <summary>
        /// Item under the last click, or null if the click missed every item; MouseDrag starts no
        /// drag without it.
        /// </summary>
        object _data;                                           //Contains the dragged Glyph source data
        Point _click;                                           //Contains the point of the mouse has been clicked

        public Reach SourceGlyph { get; set; }                  //The Datasource of the window
        
        /// <summary>
        /// Retrieve the images from the parent glyphs 
        /// </summary>
        public List<BitmapImage> aImages
        {
            get
            {
                // A new list is built on every read, with one image per non-null parent glyph, in
                // parent order.
                List<BitmapImage> oResult = new List<BitmapImage>();
                foreach (Glyph oParent in SourceGlyph.ParentGlyphs)
                {
                    if (oParent != null)
                    {
                        oResult.Add((BitmapImage)GlyphFactory.GetImage(oParent).Source);
                    }
                }
                return oResult;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceGlyph">Glyph that represents the Reach, also holds datasoureces</param>
        public ReachEditor(Reach sourceGlyph)
        {
            //Trace binding errors
            BindingErrorTraceListener.SetTrace();
            SourceGlyph = sourceGlyph;
            this.InitializeComponent();
        }

        #region MouseMoveCtrl

        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragSource = ((ThirdParty.Controls.EnhancedListBox)sender);

            //Initial setup, set the lastchanged
            if (_changedListbox == null)
            {
                _changedListbox = _dragSource;
            }

            if(_dragSource != _changedListbox)
            {
                _changedListbox.SelectedItems.Clear();
                _changedListbox = _dragSource;
            }

            // Translating to the same element leaves the point unchanged, so _click is in list box
            // coordinates, the same space MouseDrag uses for currentPos.
            _click = _dragSource.TranslatePoint(e.GetPosition(_dragSource), _dragSource);
            _data = PresentationFunctions.GetDataFromListBox(_dragSource, e.GetPosition(_dragSource));
        }

        private void lbHeadWater_Drop (object sender, DragEventArgs e)
        {
            // The payload is read using its first available format, and the drop is ignored unless
            // it is a Glyph.
            Glyph oItem = e.Data.GetData(e.Data.GetFormats()[0]) as Glyph;
            if (oItem != null)
            {
                UpdateListBox(_lbDistributed, _lbHeadWater, oItem, e);
            }
        }

        private void lbDistributed_Drop(object sender, DragEventArgs e)
        {
            Glyph oItem = e.Data.GetData(e.Data.GetFormats()[0]) as Glyph;
            if (oItem != null)
            {
                UpdateListBox(_lbHeadWater, _lbDistributed, oItem, e);
            }
        }

        private void MouseDrag(object sender, MouseEventArgs e)
        {
            try
            {
                if (_dragSource != null)
                {
                    Point currentPos = _dragSource.TranslatePoint(e.GetPosition(_dragSource), _dragSource);

                    if ((_data != null) && (e.LeftButton == MouseButtonState.Pressed) && (HasCursorLeftDragThreshold(currentPos)))
                    {
                        Glyph oClone = (Glyph)_data;
                        DragDrop.DoDragDrop(_dragSource, oClone, DragDropEffects.Move);
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        private void UpdateListBox(ThirdParty.Controls.EnhancedListBox source, ThirdParty.Controls.EnhancedListBox target, Glyph item , DragEventArgs e)
        {
            Glyph oData;
            int index;
            bool bIsDragSource = false;

            ObservableCollection<Glyph> targetCollection = (ObservableCollection<Glyph>)target.ItemsSource;
            ObservableCollection<Glyph> sourceCollection = (ObservableCollection<Glyph>)source.ItemsSource;

            try
            {
                if (target != _dragSource)
                {
                    // Cross-list move: the dropped item goes first, then each remaining selected
                    // item in turn. The loop depends on each removal from the source collection
                    // also taking that item out of the selection, or it would not end.
                    do
                    {
                        //We move all selected Items
                        oData = _dragSource.Items.Contains(item) ? item : (Glyph)_dragSource.SelectedItems[0];

                        // Dropping from the headwater list onto the distributed list adds the id
                        // to Sources, without duplicates. The reverse direction removes it.
                        if(source == _lbHeadWater)
                        {
                            //We need to switch the ids 
                            if (SourceGlyph.Sources.IndexOf(oData.Id) == -1)
                            {
                                SourceGlyph.Sources.Add(oData.Id);
                            }
                        }
                        else
                        {
                            SourceGlyph.Sources.Remove(oData.Id);
                        }

                        SourceGlyph.OnPropertyChanged("DistributedSources");
                        SourceGlyph.OnPropertyChanged("HeadwaterSources");
                        targetCollection.Add(oData);
                        sourceCollection.Remove(oData);
                    } while (_dragSource.SelectedItems.Count != 0);

                }
                //We want to move internally
                else
                {
                    // Reorder within one list. The first pass moves the dropped item unless it is
                    // selected. After that, bIsDragSource forces the selected items to be taken
                    // one by one until the selection is empty.
                    do
                    {
                        // The target index is looked up again on each pass. For example, [A,B,C,D]
                        // with unselected D dropped on B gives Move(3,1), which produces
                        // [A,D,B,C].
                        index = targetCollection.IndexOf((Glyph)PresentationFunctions.GetDataFromListBox(_dragSource, e.GetPosition(_dragSource)));

                        //We have to check if item or selected items contain the item which we indent to move
                        oData = (_dragSource.SelectedItems.Contains(item) || bIsDragSource) ? (Glyph)_dragSource.SelectedItems[0] : item;

                        if (oData == item)
                        {
                            bIsDragSource = true;
                        }
                        //Check if the item is to be moved at the end
                        if (index != -1)
                        {
                            targetCollection.Move(targetCollection.IndexOf(oData), index);
                        }
                        else
                        {
                            // Dropping below the last item gives index -1, so the item goes to the
                            // end.
                            targetCollection.Move(targetCollection.IndexOf(oData), targetCollection.Count - 1);
                        }

                        _dragSource.SelectedItems.Remove(oData);

                    } while (_dragSource.SelectedItems.Count != 0);
                }
            }
            catch(Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
         }

        private bool HasCursorLeftDragThreshold(Point p)
        {
            // The threshold is the size of the container of the clicked item, taken from its
            // descendant bounds.
            MyListBoxItem bItem = (MyListBoxItem)_dragSource.ItemContainerGenerator.ContainerFromItem(PresentationFunctions.GetDataFromListBox(_dragSource, _click));
            Rect bounds = VisualTreeHelper.GetDescendantBounds(bItem);
            Point ptInListBoxItem = _dragSource.TranslatePoint(p, bItem);

            double top = Math.Abs(ptInListBoxItem.Y);
            double left = Math.Abs(ptInListBoxItem.X);
            Size szThreshold = new Size(bounds.Width, bounds.Height);

            // The rectangle starts at the click point, shifted back by the cursor's offset inside
            // the item. For example, with an item at y=40 that is 100x20 and a click at (10,45), a
            // cursor at (12,48) is (12,8) in the item. The rectangle then spans (-2,37) to
            // (98,57), so it contains the cursor, the method returns false, and no drag starts
            // yet.
            Rect rect = new Rect(_click, szThreshold);
            rect.Offset(-left, -top);

            return !rect.Contains(p);
        }

        #endregion
    }
}

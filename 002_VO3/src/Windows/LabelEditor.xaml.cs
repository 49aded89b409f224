/*
 * Edits the labels of a group of glyphs: which summary properties each label shows, and its
 * background color. The constructor opens an edit on every label, turns the first glyph's property
 * names into PropertyInfo objects by trying several summary types, and picks the most common label
 * color. Two enhanced list boxes swap and reorder PropertyInfo items by drag and drop. The press
 * handler records the source list and the item under the press, the move handler starts the drag
 * once the cursor leaves the item's area, and the drop handlers move or reorder items. OK writes
 * the chosen properties and color to every glyph; any other close asks first and rolls the edits
 * back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VALRENO;
using VALRENO.Common;

using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using RainGarden = VO3.BusinessObjects.COtthymo.LID.RainGarden;
using EnhancedSwale = VO3.BusinessObjects.COtthymo.LID.EnhancedSwale;
using Pavement = VO3.BusinessObjects.COtthymo.LID.Pavement;
using GreenRoof = VO3.BusinessObjects.COtthymo.LID.GreenRoof;
using SoakawayPit = VO3.BusinessObjects.COtthymo.LID.SoakawayPit;
using Chamber = VO3.BusinessObjects.COtthymo.LID.Chamber;
using Bioretention = VO3.BusinessObjects.COtthymo.LID.Bioretention;
using NasHyd = VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd;
using StandHyd = VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd;
using AddHyd = VO3.BusinessObjects.COtthymo.Operation.AddHyd;
using Junction = VO3.BusinessObjects.COtthymo.Operation.Junction;
using RouteReservoir = VO3.BusinessObjects.COtthymo.Route.RouteReservoir;

using ThirdParty.Controls;
using ThirdParty.Logger;

using VO3.BusinessObjects.Otthymo;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for LabelEditor.xaml
    /// </summary>
    public partial class LabelEditor : Window
    {

        #region Properties

        /// <summary>
        /// Filled from the first glyph's label only and exposed as PropertiesCollection. On OK its
        /// order is copied to every glyph's label.
        /// </summary>
        ObservableCollection<PropertyInfo> _properties;
        Glyph[] _glyphs;

        /// <summary>
        /// _dragSource is the list box pressed last, and _changedListbox is the one whose selection
        /// is kept, so a selection never spans both lists. _data holds the item under the press
        /// point.
        /// </summary>
        EnhancedListBox _dragSource;
        EnhancedListBox _changedListbox;
        object _data;
        /// <summary>
        /// Only OK sets this, so the Closing handler knows not to ask and not to cancel the edits.
        /// </summary>
        bool _closeFromButton = false;

        public Glyph[] Glyphs { get { return _glyphs; } }
        public ObservableCollection<PropertyInfo> PropertiesCollection { get { return this._properties; } }
        /// <summary>
        /// Stays at the default label color when no glyph label has a color.
        /// </summary>
        Color _backgroundColor = VO3.BusinessObjects.Label.DEFAULT_LABEL_COLOR;
        public Color BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }

        public string Theme
        {
            get { return Settings.Singleton.Theme; }
        }

        /// Point where the mouse button has been pressed
        Point _click = new Point();


        #endregion

        public LabelEditor(Glyph[] glyphs)
        {
            try
            {
                BindingErrorTraceListener.SetTrace();

                this._properties = new ObservableCollection<PropertyInfo>();
                this._glyphs = glyphs;

                PropertyInfo prop = null;

                //Get all glyphs properties from selected glyph
                foreach (Glyph g in this._glyphs)
                { g.Label.BeginEdit(); }

                //Get only the first glyph label properties...
                if (this._glyphs.Length > 0)
                {
                    // Each name is looked up in order: the simulation summary for the project
                    // type, then Glyph, then WaterBalance, then the matching water-quality
                    // summary. The first type with a public property of that name wins, and names
                    // that match no type are dropped.
                    foreach (string propName in this._glyphs[0].Label.Properties)
                    {
                        if (Project.ActiveProject.Type == ProjectType.ContinuousOtthymo)
                        { prop = typeof(SimulationSummaryContinuousOtthymo).GetProperty(propName); }
                        else
                        { prop = typeof(VO3.BusinessObjects.Otthymo.SimulationSummaryOtthymo).GetProperty(propName); }


                        if (prop == null)
                        { prop = typeof(Glyph).GetProperty(propName); }

                        if (prop == null)
                        {//Allow labels on the water balance fields (Delta_S,i_in.out,et_dt,Vol_Err)
                            prop = typeof(WaterBalance).GetProperty(propName);
                        }

                        // Continuous projects try the continuous water-quality summary and Otthymo
                        // projects try the other one. Any other project type gets no water-quality
                        // lookup.
                        if (Project.ActiveProject.Type == ProjectType.ContinuousOtthymo && prop == null)
                        { prop = typeof(WaterQualitySimulationSummaryContinuousOtthymo).GetProperty(propName); }
                        else if (prop == null && Project.ActiveProject.Type == ProjectType.Otthymo)
                        { prop = typeof(WaterQualitySimulationSummaryOtthymo).GetProperty(propName); }

                        if (prop != null)
                        { this._properties.Add(prop); }
                    }
                }
                

                //Background color
                Dictionary<Color, int> dicColorCount = new Dictionary<Color, int>();
                // A color takes over only when its count goes strictly past the current maximum,
                // so ties go to the color that reached the count first. For red, blue, blue, red
                // the result is blue, which reaches 2 at the third glyph. Labels with no color are
                // skipped.
                int max = Int32.MinValue;
                foreach (Glyph g in this._glyphs)
                {
                    if (g.Label.Color != null)
                    {
                        if (dicColorCount.ContainsKey((Color)g.Label.Color))
                        { dicColorCount[(Color)g.Label.Color]++; }
                        else
                        { dicColorCount.Add((Color)g.Label.Color, 1); }

                        if (max < dicColorCount[(Color)g.Label.Color])
                        {
                            max = dicColorCount[(Color)g.Label.Color];
                            this._backgroundColor = (Color)g.Label.Color;
                        }
                    }
                }

                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #region Event

        private void LabelEdit_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                //Just apply changes if closed by button
                if (!this._closeFromButton)
                {
                    if (System.Windows.MessageBox.Show(Properties.Resources.VO3_Q_CANCEL, this.Title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                    { e.Cancel = true; }
                    else
                    {
                        foreach (Glyph g in this._glyphs)
                        { g.Label.CancelEdit(); }

                        this.DialogResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // Set before DialogResult, because setting DialogResult raises Closing, and the
            // handler must not prompt then.
            this._closeFromButton = true;

            foreach (Glyph g in this._glyphs)
            {
                // The edit is committed first, and then the property list and color are rewritten
                // directly on the label.
                g.Label.EndEdit();

                //Reset selected properties
                g.Label.Properties.Clear();
                // Every glyph gets the one chosen color, whatever its label had before.
                g.Label.Color = this.BackgroundColor;
                foreach (PropertyInfo prop in this.PropertiesCollection)
                {
                    //OtthymoContinuous VALRENO
                    if (!(prop.Name.Equals("NHYD") || prop.Name.Equals("Name")))
                    {
                        // NHYD and Name are added for every glyph. In continuous projects, other
                        // properties are added only to the listed hydrograph, operation, route and
                        // LID glyph types and skipped for all others.
                        if (Project.ActiveProject.Type == ProjectType.ContinuousOtthymo && !(g is NasHyd || g is StandHyd || g is AddHyd || g is Junction || g is RouteReservoir || g is SoakawayPit || g is Pavement || g is EnhancedSwale || g is RainGarden || g is GreenRoof || g is Chamber || g is Bioretention))
                        {
                            continue;
                        }
                    }

                    g.Label.Properties.Add(prop.Name);
                }

                // Raises the change notice for IsShowLabel by hand after the property list was
                // rebuilt, and then UpdateLabel refreshes the glyph itself.
                g.Label.OnPropertyChanged("IsShowLabel");

                g.UpdateLabel();
            }

            this.DialogResult = true;
        }


        /// <summary>
        /// Store selected ListBox where click was realized
        /// Store initial click position and selected Data
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The cast requires the handler to be attached only to EnhancedListBox controls.
                this._dragSource = (EnhancedListBox)sender;
                if (this._changedListbox == null)
                { this._changedListbox = this._dragSource; }

                //Limit Drag Selection to one Listbox: Clear selection on previous listbox
                if (this._dragSource != this._changedListbox)
                {
                    // A press in the other list clears the previous list's selection, so a drag
                    // carries items from one list only.
                    this._changedListbox.SelectedItems.Clear();
                    this._changedListbox = this._dragSource;
                }

                // Translating into the same element leaves the point unchanged, so this is the
                // press position in list box coordinates. It later anchors the drag threshold
                // rectangle.
                this._click = this._dragSource.TranslatePoint(e.GetPosition(this._dragSource), this._dragSource);

                // Null when the press is not on an item, and then the move handler never starts a
                // drag.
                this._data = this._dragSource.GetDataFromListBox(e.GetPosition(this._dragSource));
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Create data and object for Drag event
        /// </summary>
        private void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (this._dragSource != null)
                {
                    Point currentPosition = this._dragSource.TranslatePoint(e.GetPosition(this._dragSource), this._dragSource);

                    // A drag starts only when three things hold: an item was under the press, the
                    // left button is still down, and the cursor has left the threshold rectangle.
                    if ((this._data != null) && (e.LeftButton == MouseButtonState.Pressed) && (HasCursorLeftDragThreshold(currentPosition)))
                    {
                        PropertyInfo pInfo = this._data as PropertyInfo;

                        // DoDragDrop returns when the drop ends, and the drop handlers read the
                        // PropertyInfo back from the data object.
                        DragDrop.DoDragDrop(this._dragSource, pInfo, DragDropEffects.Move);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void lbSelected_Drop(object sender, DragEventArgs e)
        {
            // The first listed data format is taken as the payload, and anything that is not a
            // PropertyInfo is ignored.
            PropertyInfo oItem = e.Data.GetData(e.Data.GetFormats()[0]) as PropertyInfo;
            if (oItem != null)
            {
                // Moves from available to selected. UpdateListBox treats it as a reorder instead
                // when the drag began in the selected list.
                UpdateListBox(this._lbAvailable, this._lbSelected, oItem, e);
            }
        }

        private void lbAvailable_Drop(object sender, DragEventArgs e)
        {
            PropertyInfo oItem = e.Data.GetData(e.Data.GetFormats()[0]) as PropertyInfo;
            if (oItem != null)
            {
                // Moves from selected back to available, or does nothing when the drag began in
                // the available list.
                this.UpdateListBox(this._lbSelected, this._lbAvailable, oItem, e);
            }
        }

        /// <summary>
        /// Update selected listbox if drop them on the same listbox
        /// </summary>
        private void UpdateListBox(EnhancedListBox source, EnhancedListBox target, PropertyInfo item, DragEventArgs e)
        {
            PropertyInfo realItem;
            int indexOfTarget;
            bool haveBeenFoundOne = false;

            ObservableCollection<PropertyInfo> targetCollection = (ObservableCollection<PropertyInfo>)target.ItemsSource;
            ObservableCollection<PropertyInfo> sourceCollection = (ObservableCollection<PropertyInfo>)source.ItemsSource;

            try
            {
                // Transfer between lists. Each pass moves the dragged item if the source still
                // holds it, otherwise the first selected item, and appends it to the target until
                // the source has no selection left.
                if (target != this._dragSource)
                {
                    do
                    {
                        realItem = this._dragSource.Items.Contains(item) ? item : (PropertyInfo)this._dragSource.SelectedItems[0];

                        sourceCollection.Remove(realItem);
                        targetCollection.Add(realItem);
                    }
                    while (this._dragSource.SelectedItems.Count != 0);
                }
                else
                {
                    //Sort items same as the other listbox.
                    if (target != this._lbAvailable)
                    {
                        do
                        {
                            // The drop index is the position of the item under the cursor. It is
                            // -1 over empty space, and then the moved item goes to the end.
                            indexOfTarget = targetCollection.IndexOf((PropertyInfo)this._dragSource.GetDataFromListBox(e.GetPosition(this._dragSource)));

                            // An unselected dragged item is moved first, and after it the selected
                            // items in order. With A and B selected and C dragged, the passes move
                            // C, then A, then B.
                            realItem = this._dragSource.SelectedItems.Contains(item) || haveBeenFoundOne ? (PropertyInfo)this._dragSource.SelectedItems[0] : item;

                            //return error EnhancedProperties when move item...
                            if (realItem == item)
                            { haveBeenFoundOne = true; }

                            if (indexOfTarget != -1)
                            { targetCollection.Move(targetCollection.IndexOf(realItem), indexOfTarget); }
                            else
                            { targetCollection.Move(targetCollection.IndexOf(realItem), targetCollection.Count - 1); }

                            // Deselecting each moved item is what ends the loop; an unselected
                            // dragged item gives a single pass.
                            this._dragSource.SelectedItems.Remove(realItem);
                        }
                        while (this._dragSource.SelectedItems.Count != 0);
                    }
                }
            }
            catch (Exception ex)
            { Logger.Log.Debug(ex); }
        }

        private bool HasCursorLeftDragThreshold(Point p)
        {
            // Takes the container of the item under the original press; the cast requires it to be
            // a MyListBoxItem.
            MyListBoxItem lbi = (MyListBoxItem)this._dragSource.ItemContainerGenerator.ContainerFromItem(this._dragSource.GetDataFromListBox(_click));
            
            System.Windows.Rect bounds = VisualTreeHelper.GetDescendantBounds(lbi);
            // The current cursor position is given in the pressed item's own coordinates.
            Point positionInDraggedItem = this._dragSource.TranslatePoint(p, lbi);

            double topOffset = Math.Abs(positionInDraggedItem.Y);
            double bottomOffset = Math.Abs(bounds.Height - positionInDraggedItem.Y);
            double leftOffset = Math.Abs(positionInDraggedItem.X);
            double rightOffset = Math.Abs(bounds.Width - positionInDraggedItem.X);

            Size dragThreshold = new Size(bounds.Width, bounds.Height);
            // The rectangle has the item's size and is placed at the press point, shifted back by
            // the cursor's current offset into the item. For a 100 by 20 item pressed at list
            // point (30,50) whose top is at y 40, a cursor at (35,52) is 12 into the item, giving
            // rows 38 to 58: inside. At (35,65) it is 25 in, giving rows 25 to 45: outside, so the
            // drag starts.
            Rect thresholdRect = new Rect(this._click, dragThreshold);
            thresholdRect.Offset(-leftOffset, -topOffset);

            return !thresholdRect.Contains(p);
        }
        
        #endregion
    }
}

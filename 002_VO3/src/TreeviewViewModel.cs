/*
 * Builds the graph canvas for one scenario and turns canvas gestures and menu actions into edits
 * on that scenario. The constructor stores the scenario, then creates the canvas, binds its label
 * and background properties to the scenario, and installs callbacks for linking, moving and
 * dropping glyphs. Edits go through the scenario's undo/redo history as command objects, and the
 * commands exposed here are created on first access and then cached. Copied glyphs live in static
 * fields, so every instance of this class shares one clipboard. Zoom-to-map goes through the main
 * view model's active scenario view rather than this canvas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using VALRENO.Common;

using ThirdParty.Logger;

using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo.LID;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.Toolbox;
using VO3.Windows;

namespace VO3
{
    /// <summary>
    /// Pane view model whose state is the scenario, its canvas and the shared clipboard; every
    /// glyph edit reads the scenario's current selection at the moment the command runs.
    /// </summary>
    public class TreeviewViewModel : PaneViewModel
    {
        private Scenario _scenario;

        /// <summary>
        /// Static, so a copy made in one scenario's view can be pasted in another. It maps each
        /// copied glyph to a list of glyphs, as returned by the scenario's copy routine, and stays
        /// null until the first copy, which keeps paste disabled.
        /// </summary>
        private static Dictionary<Glyph, List<Glyph>> _glyphConnectionCollectionClipboard;
        /// <summary>
        /// Reset to zero on each copy and raised by 10 on each paste; static like the clipboard it
        /// goes with.
        /// </summary>
        private static int _offsetClipboard;
        private GraphCanvas _canvas;

        #region Constructors

        /// <summary>
        /// The scenario must be stored before InitializeControls runs, because every binding and
        /// callback set up there reads it.
        /// </summary>
        public TreeviewViewModel(Scenario scenario)
        {
            Title = Properties.Resources.TREEVIEWVIEWMODEL_TITLE;

            _scenario = scenario;

            InitializeControls();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Replacing the scenario raises a change notification but does not rebind the canvas: its
        /// bindings and item source hold the object given at setup, while the callbacks read the
        /// _scenario field at the time they fire.
        /// </summary>
        public Scenario Scenario
        {
            get { return _scenario; }
            set
            {
                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        /// <summary>
        /// Read straight from the scenario on each get; nothing here raises a change notification
        /// when the scenario's value changes.
        /// </summary>
        public bool HasGIS
        {
            get { return _scenario.HasGIS; }
        }

        public GraphCanvas Canvas
        {
            get { return _canvas; }
            set
            {
                _canvas = value;
                OnPropertyChanged("Canvas");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// An exception during setup is logged and swallowed, and whatever was wired before it
        /// stays in place. The try covers only the wiring itself; the callbacks assigned here run
        /// later, outside it.
        /// </summary>
        private void InitializeControls()
        {
            try
            {
                // The glyph template draws each glyph with the image of its type from this folder.
                TypeImageConverter.URIImagePath = "pack://application:,,,/VO;component/Images/VO/";
                Canvas = new GraphCanvas();
                Canvas.AllowDrop = true;

                // The canvas draws the scenario's visual items directly; this same source is
                // reindexed after moves.
                Canvas.ItemSource = _scenario.VisualItemSource;

                Binding binding;

                // Each binding's Source is the scenario object present now, so the canvas shows
                // that object's label flag, overlay image and overlay size and follows their
                // changes.
                binding = new Binding("IsShowLabel");
                binding.Source = Scenario;
                BindingOperations.SetBinding(Canvas, GraphCanvas.ShowLabelsProperty, binding);

                binding = new Binding("Overlay");
                binding.Source = Scenario;
                BindingOperations.SetBinding(Canvas, GraphCanvas.BackgroundProperty, binding);

                binding = new Binding("OverlayWidth");
                binding.Source = Scenario;
                BindingOperations.SetBinding(Canvas, GraphCanvas.BackgroundWidthProperty, binding);

                binding = new Binding("OverlayHeight");
                binding.Source = Scenario;
                BindingOperations.SetBinding(Canvas, GraphCanvas.BackgroundHeightProperty, binding);

                // Called when the user draws a link from one visual object to another. An LID
                // source whose outgoing flow glyph is still unset gets a junction instead of a
                // plain link, provided the sink is a glyph that is not itself a junction; every
                // other case falls through to an ordinary undoable link.
                Canvas.ExecuteAddLink = (sourceVisualObject, sinkVisualObject) =>
                {
                    if (sourceVisualObject is Glyph &&
                        sourceVisualObject is LID)
                    {
                        // && binds tighter than ||, so this is three alternatives: a plain LID
                        // with no major flow glyph, or a Chamber or Bioretention with no minor
                        // flow glyph. For example, a Chamber whose minor flow glyph is already set
                        // skips this branch and is linked normally.
                        if (!(sourceVisualObject is Chamber) && !(sourceVisualObject is Bioretention) && (sourceVisualObject as LID).MajorFlowGlyph == null ||
                            sourceVisualObject is Chamber && ((LID) (sourceVisualObject as Chamber)).MinorFlowGlyph == null
                            || sourceVisualObject is Bioretention && ((LID) (sourceVisualObject as Bioretention)).MinorFlowGlyph == null)
                        {
                            // A sink that is a Junction, or is not a Glyph, falls through to the
                            // ordinary link below.
                            if (sinkVisualObject is Glyph && !(sinkVisualObject is Junction))
                            {
                                (sourceVisualObject as LID).AddJunctionCommand(sourceVisualObject as Glyph,
                                    sinkVisualObject as Glyph);
                                return;
                            }
                        }
                    }

                    // Both ends must be glyphs, and non-glyph ends are ignored silently. If
                    // InsertUndoRedo returns false, an error box titled with the main window's
                    // title is shown.
                    if (sourceVisualObject is Glyph && sinkVisualObject is Glyph && !_scenario.UndoRedo.InsertUndoRedo(new LinkGlyphCommand(_scenario, sourceVisualObject as Glyph, sinkVisualObject as Glyph)))
                        MessageBox.Show(Properties.Resources.SCENARIOMAIN_E_ADDLINK, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                };
                // Called while glyphs are dragged; the command executes directly instead of going
                // through InsertUndoRedo, so these moves add no undo entry themselves.
                Canvas.ExecuteMoveGlyph = (deltaX, deltaY) =>
                {
                    new MoveGlyphCommand(_scenario, deltaX, deltaY, false).Execute();
                };
                // Called once a drag ends; OnMoveGlyphComplete records the move in the undo
                // history.
                Canvas.MoveGlyphCompete = (deltaX, deltaY) =>
                {
                    OnMoveGlyphComplete(deltaX, deltaY);
                };

                // Handles a drop whose data carries a XAML string that parses to an Image with the
                // glyph type name in its Tag. GlyphFactory builds that glyph with the scenario's
                // next hydrograph number, and the glyph is placed where it was dropped.
                Canvas.ExecuteDragDrop = e =>
                {
                    DragObject dropObj = null;
                    // A drop that carries no DragObject, or an empty XAML string, does nothing.
                    DragObject dragObj = e.Data.GetData(typeof(DragObject)) as DragObject;
                    dropObj = dragObj;
                    if (dragObj != null)
                    {
                        if (!string.IsNullOrEmpty(dropObj.Xaml))
                        {
                            object control = XamlReader.Load(XmlReader.Create(new StringReader(dropObj.Xaml)));
                            if (control != null)
                            {
                                // The cast throws if the parsed XAML root is not an Image.
                                var glyph = GlyphFactory.CreateGlyphInstance(((Image)control).Tag.ToString(), _scenario.NextHydrographNumber(), _scenario);
                                // The drop point is measured against the canvas control and then
                                // converted to canvas coordinates, so the glyph lands under the
                                // cursor whatever the current zoom or pan.
                                var xy = Canvas.ZoomableCanvas.GetCanvasPoint(e.GetPosition(Canvas));
                                glyph.Left = xy.X;
                                glyph.Top = xy.Y;
                                _scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(_scenario, glyph));

                                // An LID also gets its junction right after insertion, through the
                                // single-argument AddJunctionCommand.
                                if (glyph is LID)
                                    (glyph as LID).AddJunctionCommand(glyph);
                            }
                        }
                    }

                };
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Inserts one move command into the undo history with the deltas reported at the end of
        /// the drag. It then rebuilds the item source's quad tree and refreshes the view, since
        /// glyph positions changed after the tree was last indexed.
        /// </summary>
        private void OnMoveGlyphComplete(double deltaX, double deltaY)
        {
            _scenario.UndoRedo.InsertUndoRedo(new MoveGlyphCommand(_scenario, deltaX, deltaY, true), false);
            _scenario.VisualItemSource.ReIndexQuadTree();
            _scenario.VisualItemSource.RefreshView();
        }

        #endregion

        #region Commands

        private RelayCommand _panCommand;

        /// <summary>
        ///     Gets the pan command.
        /// </summary>
        /// <value>The pan command.</value>
        public ICommand PanCommand
        {
            get
            {
                // Like every command here, created on first read and reused afterwards.
                return _panCommand ?? (_panCommand = new RelayCommand((param) => PanExecute()));
            }
        }

        /// <summary>
        ///     Sets whether the canvas is in pan mode or not.
        /// </summary>
        private void PanExecute()
        {
            try
            {
                // Toggles: in pan mode it stops panning, and in any other mode it starts panning.
                if (Canvas.CurrentMode == GraphCanvas.MouseMode.Pan)
                    Canvas.StopPanning();
                else
                    Canvas.StartPanning();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private RelayCommand _cutCommand;

        /// <summary>
        ///     Gets the cut command.
        /// </summary>
        /// <value>The cut command.</value>
        public ICommand CutCommand
        {
            get
            {
                return _cutCommand ?? (_cutCommand = new RelayCommand(param => GlyphCutCommandExecute(),
                                                                      param => GlyphCutCommandCanExecute()));
            }
        }

        /// <summary>
        /// Copies before deleting, and delete asks for confirmation, so declining the prompt still
        /// leaves the selection on the clipboard.
        /// </summary>
        private void GlyphCutCommandExecute()
        {
            GlyphCopyExecute();
            GlyphDeleteExecute();
        }

        /// <summary>
        /// Cut, copy and label editing are enabled only while at least one glyph is selected.
        /// </summary>
        private bool GlyphCutCommandCanExecute()
        {
            return _scenario.SelectedGlyphs.FirstOrDefault() != null;
        }

        private RelayCommand _glyphCopyCommand;

        /// <summary>
        ///     Gets the copy command.
        /// </summary>
        /// <value>The copy command.</value>
        public ICommand CopyCommand
        {
            get
            {
                return _glyphCopyCommand ?? (_glyphCopyCommand = new RelayCommand(param => GlyphCopyExecute(),
                                                                                  param => GlyphCopyCanExecute()));
            }
        }

        private void GlyphCopyExecute()
        {
            // Stores the scenario's copy of the current selection in the static clipboard,
            // replacing any earlier copy, and resets the paste offset.
            _glyphConnectionCollectionClipboard = _scenario.GlyphCopy();
            _offsetClipboard = 0;
        }

        private bool GlyphCopyCanExecute()
        {
            return _scenario.SelectedGlyphs.FirstOrDefault() != null;
        }

        private RelayCommand _glyphPasteCommand;

        /// <summary>
        ///     Gets the paste command.
        /// </summary>
        /// <value>The paste command.</value>
        public ICommand PasteCommand
        {
            get
            {
                return _glyphPasteCommand ?? (_glyphPasteCommand = new RelayCommand(param => GlyphPasteExecute(),
                                                                                    param => GlyphPasteCanExecute()));
            }
        }

        private void GlyphPasteExecute()
        {
            // The paste lands at the mouse position converted to canvas coordinates. The same
            // clipboard can be pasted repeatedly, and each paste is a separate undo entry.
            var p = Canvas.ZoomableCanvas.GetCanvasPoint(Mouse.GetPosition(Canvas));
            _offsetClipboard += 10;
            _scenario.UndoRedo.InsertUndoRedo(new PasteGlyphCommand(_scenario, _glyphConnectionCollectionClipboard, p));
        }

        private bool GlyphPasteCanExecute()
        {
            // Enabled from the first copy onward, whichever scenario made it.
            return _glyphConnectionCollectionClipboard != null;
        }

        private RelayCommand _deleteCommand;

        /// <summary>
        ///     Gets the delete command.
        /// </summary>
        /// <value>The delete command.</value>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param => GlyphDeleteExecute(),
                                                                            param => GlyphDeleteCanExecute()));
            }
        }

        /// <summary>
        /// Deletes the selected glyphs together with the selected connectors after a Yes/No/Cancel
        /// prompt, and any answer but Yes aborts. Connectors are passed as parent/child glyph
        /// pairs, not as connector objects.
        /// </summary>
        private void GlyphDeleteExecute()
        {
            var parentChildGlyphConnections = new List<KeyValuePair<Glyph, Glyph>>();
            try
            {
                var selectedGlyphs = Scenario.SelectedGlyphs.ToList();
                // With one glyph selected the prompt reads "Do you want to delete selected
                // glyph?"; with three it reads "Do you want to delete selected glyphs (3)?".
                string message = "Do you want to delete selected glyph";
                if (selectedGlyphs.Count > 1)
                    message += string.Format("s ({0})", selectedGlyphs.Count);

                message += "?";

                if (MessageBox.Show(message, "Delete", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;


                // ToArray snapshots the selection first; a connector end that is not a Glyph
                // becomes null in its pair.
                foreach (Connector link in _scenario.VisualItemSource.SelectedObjects<Connector>().ToArray())
                {
                    parentChildGlyphConnections.Add(new KeyValuePair<Glyph, Glyph>(link.ParentGlyph as Glyph,
                        link.ChildGlyph as Glyph));
                }

                // One undoable command covers all the glyphs and links; if it is refused, an error
                // box is shown.
                if (!_scenario.UndoRedo.InsertUndoRedo(new DeleteGlyphCommand(_scenario, selectedGlyphs, parentChildGlyphConnections)))
                    MessageBox.Show(VO3.Properties.Resources.SCENARIOMAIN_E_FEATUREDELETE, Properties.Resources.SCENARIOMAIN_DELETE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Unlike cut and copy, delete is enabled by any selected visual object, including a
        /// connector on its own.
        /// </summary>
        private bool GlyphDeleteCanExecute()
        {
            return _scenario.VisualItemSource.SelectedObjects<IVisualObject>().FirstOrDefault() != null;
        }

        private RelayCommand _zoomExtentCommand;

        /// <summary>
        ///     Gets the zoom extent command.
        /// </summary>
        /// <value>The zoom extent command.</value>
        public ICommand ZoomExtentCommand
        {
            get
            {
                return _zoomExtentCommand ??
                       (_zoomExtentCommand = new RelayCommand(param => ZoomExtentExecute()));
            }
        }

        /// <summary>
        /// Zoom failures are swallowed without logging, here and in the two zoom commands below.
        /// </summary>
        private void ZoomExtentExecute()
        {
            try
            {
                Canvas.ViewFullExtent();
            }

            catch (Exception)
            {
            }
        }

        private RelayCommand _zoomToSelectedCommand;

        /// <summary>
        ///     Gets the zoom to selected command.
        /// </summary>
        /// <value>The zoom to selected command.</value>
        public ICommand ZoomToSelectedCommand
        {
            get
            {
                return _zoomToSelectedCommand ??
                       (_zoomToSelectedCommand = new RelayCommand(param => ZoomToSelectedExecute()));
            }
        }

        private void ZoomToSelectedExecute()
        {
            try
            {
                Canvas.ZoomToSelected();
            }

            catch (Exception)
            {
            }
        }

        private RelayCommand _zoomToMapExtentCommand;
        public ICommand ZoomToMapExtentCommand
        {
            get { return _zoomToMapExtentCommand ?? (_zoomToMapExtentCommand = new RelayCommand(param => ZoomToMapExtentExecute())); }
        }

        /// <summary>
        /// Goes through the main view model's active scenario view, not through this instance's
        /// canvas.
        /// </summary>
        private void ZoomToMapExtentExecute()
        {
            try
            {
                VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.ZoomCanvasToMapExtent();
            }

            catch (Exception)
            {
            }
        }

        private RelayCommand _glyphAlignLeftCommand;
        private RelayCommand _glyphAlignCenterCommand;
        private RelayCommand _glyphAlignRightCommand;
        private RelayCommand _glyphAlignTopCommand;
        private RelayCommand _glyphAlignMiddleCommand;
        private RelayCommand _glyphAlignBottomCommand;

        /// <summary>
        /// Aligning needs at least two selected glyphs.
        /// </summary>
        private bool GlyphAlignCanExecute()
        {
            return _scenario.SelectedGlyphs.Count > 1;
        }

        public ICommand AlignLeftCommand
        {
            get
            {
                return _glyphAlignLeftCommand ?? (_glyphAlignLeftCommand = new RelayCommand(param => GlyphAlignLeftExecute(), param => GlyphAlignCanExecute()));
            }
        }

        /// <summary>
        /// Each align command is a separate undoable AlignGlyphCommand over the scenario's
        /// selection; the commands differ only in AlignType.
        /// </summary>
        private void GlyphAlignLeftExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new AlignGlyphCommand(_scenario, AlignGlyphCommand.AlignType.Left));
        }

        public ICommand AlignCenterCommand
        {
            get
            {
                return _glyphAlignCenterCommand ?? (_glyphAlignCenterCommand = new RelayCommand(param => GlyphAlignCenterExecute(), param => GlyphAlignCanExecute()));
            }
        }

        private void GlyphAlignCenterExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new AlignGlyphCommand(_scenario, AlignGlyphCommand.AlignType.Center));
        }

        public ICommand AlignRightCommand
        {
            get
            {
                return _glyphAlignRightCommand ?? (_glyphAlignRightCommand = new RelayCommand(param => GlyphAlignRightExecute(), param => GlyphAlignCanExecute()));
            }
        }

        private void GlyphAlignRightExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new AlignGlyphCommand(_scenario, AlignGlyphCommand.AlignType.Right));
        }

        public ICommand AlignTopCommand
        {
            get
            {
                return _glyphAlignTopCommand ?? (_glyphAlignTopCommand = new RelayCommand(param => GlyphAlignTopExecute(), param => GlyphAlignCanExecute()));
            }
        }

        private void GlyphAlignTopExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new AlignGlyphCommand(_scenario, AlignGlyphCommand.AlignType.Top));
        }

        public ICommand AlignMiddleCommand
        {
            get
            {
                return _glyphAlignMiddleCommand ?? (_glyphAlignMiddleCommand = new RelayCommand(param => GlyphAlignMiddleExecute(), param => GlyphAlignCanExecute()));
            }
        }

        private void GlyphAlignMiddleExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new AlignGlyphCommand(_scenario, AlignGlyphCommand.AlignType.Middle));
        }

        public ICommand AlignBottomCommand
        {
            get
            {
                return _glyphAlignBottomCommand ?? (_glyphAlignBottomCommand = new RelayCommand(param => GlyphAlignBottomExecute(), param => GlyphAlignCanExecute()));
            }
        }

        private void GlyphAlignBottomExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new AlignGlyphCommand(_scenario, AlignGlyphCommand.AlignType.Bottom));
        }

        private RelayCommand _glyphDistributeHorizontalCommand;
        private RelayCommand _glyphDistributeVerticalCommand;

        /// <summary>
        /// Distributing needs at least three selected glyphs.
        /// </summary>
        private bool GlyphDistributeCanExecute()
        {
            return _scenario.SelectedGlyphs.Count > 2;
        }

        public ICommand DistributeHorizontalCommand
        {
            get
            {
                return _glyphDistributeHorizontalCommand ?? (_glyphDistributeHorizontalCommand = new RelayCommand(param => GlyphDistributeHorizontalExecute(), param => GlyphDistributeCanExecute()));
            }
        }

        private void GlyphDistributeHorizontalExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new DistributeGlyphCommand(_scenario, DistributeGlyphCommand.DistributeType.Horizontal));
        }

        public ICommand DistributeVerticalCommand
        {
            get
            {
                return _glyphDistributeVerticalCommand ?? (_glyphDistributeVerticalCommand = new RelayCommand(param => GlyphDistributeVerticalExecute(), param => GlyphDistributeCanExecute()));
            }
        }

        private void GlyphDistributeVerticalExecute()
        {
            _scenario.UndoRedo.InsertUndoRedo(new DistributeGlyphCommand(_scenario, DistributeGlyphCommand.DistributeType.Vertical));
        }

        private RelayCommand _removeBackgroundCommand;
        private RelayCommand _changeBackgroundCommand;

        public ICommand RemoveBackground
        {
            get { return _removeBackgroundCommand ?? (_removeBackgroundCommand = new RelayCommand(param => RemoveBackgroundExecute())); }
        }

        /// <summary>
        /// Clearing the overlay image leaves OverlayWidth, OverlayHeight and IsShowBackground as
        /// they were.
        /// </summary>
        private void RemoveBackgroundExecute()
        {
            try
            {
                Scenario.OverlayImage = null;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand ChangeBackground
        {
            get { return _changeBackgroundCommand ?? (_changeBackgroundCommand = new RelayCommand(param => ChangeBackgroundExecute())); }
        }
               
        /// <summary>
        /// Lets the user pick an image file, loads it, and sets the scenario's overlay size,
        /// visibility and image data. Cancelling the dialog changes nothing, and any failure while
        /// loading shows an import error and is logged.
        /// </summary>
        private void ChangeBackgroundExecute()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            Image background = new Image();

            System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
            var memoryStream = new MemoryStream();

            try
            {
                openFileDialog.Title = VO3.Properties.Resources.DESIGNERCANVAS_BACKGROUND;
                openFileDialog.Filter = "Image Files (*.jpeg, *.png, *.bmp)|*.jpeg*;*.jpg*;*.png*;*.bmp|All Files|*.*";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The whole file is copied into memory and closed before decoding, so the
                    // image does not read from the file itself.
                    var input = File.OpenRead(openFileDialog.FileName);
                    input.CopyTo(memoryStream);
                    input.Close();
                    // Rewinds the stream; after CopyTo it sits at the end, and BitmapImage would
                    // find no data to read.
                    memoryStream.Position = 0;
                    src.BeginInit();
                    src.StreamSource = memoryStream;
                    src.EndInit();

                    // Size is set before the image data. BitmapImage reports Height and Width in
                    // device-independent units, which differ from pixels when the file's DPI is
                    // not 96.
                    _scenario.OverlayHeight = src.Height;
                    _scenario.OverlayWidth = src.Width;
                    _scenario.IsShowBackground = true;
                    _scenario.OverlayImage = _scenario.BufferFromImage(src);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(VO3.Properties.Resources.DESIGNERCANVAS_E_IMPORT, VO3.Properties.Resources.VO3, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                Logger.Log.Debug(ex);
                return;
            }
        }
        private RelayCommand _editLabelCommand;
        public ICommand EditLabelCommand
        {
            get { return _editLabelCommand ?? (_editLabelCommand = new RelayCommand(param => EditLabelExecute(), parm => EditLabelCanExecute())); }
        }

        private void EditLabelExecute()
        {
          // The editor gets a snapshot array of the selection and runs modally over the main
          // window.
          var labelEditor = new LabelEditor(_scenario.SelectedGlyphs.ToArray()){Owner = Application.Current.MainWindow};
          labelEditor.ShowDialog();
        }

        private bool EditLabelCanExecute()
        {
            return _scenario.SelectedGlyphs.FirstOrDefault() != null;
        }

        private RelayCommand _waterBalanceCommand;
        public ICommand WaterBalanceCommand
        {
          get { return _waterBalanceCommand ?? (_waterBalanceCommand = new RelayCommand(param => WaterBalanceExecute(), parm => WaterBalanceCanExecute())); }
        }

        private void WaterBalanceExecute()
        {
          // The viewer receives the scenario's Run and the first selected glyph.
          var wbViewer = new WaterBalanceViewer(_scenario.Run, _scenario.SelectedGlyphs.Count > 0 ? _scenario.SelectedGlyphs[0] : null)
            {
              Owner = Application.Current.MainWindow
            };

          wbViewer.ShowDialog();
        }

        private bool WaterBalanceCanExecute()
        {
          // Requires a selected glyph whose own scenario reports water balance as available.
          return _scenario.SelectedGlyphs.Count > 0 && _scenario.SelectedGlyphs[0].Scenario.IsWaterBalanceAvailable;
        }

        private ICommand _devTool1Command;
      public ICommand DevTool1
      {
        get
        {
          if (_devTool1Command == null)
            _devTool1Command = new RelayCommand(param => DevTool1Execute());

          return _devTool1Command;
        }
      }

      /// <summary>
      /// Finds two scenarios of the current project by fixed names. For every glyph in the second
      /// one whose Comments contain a fixed marker text, it copies Geometry and Id from the glyph
      /// with the same hydrograph number in the first.
      /// </summary>
      private void DevTool1Execute()
      {
        var fromScenario =
          VO3MainViewModel.Singleton.CurrentProject.Scenarios.Where(item => item.Name == "March2012 Existing SWM With Structures CalibrationFinal").FirstOrDefault();

        var oldGlyphs = VO3MainViewModel.Singleton.CurrentProject.Scenarios.Where(
             item => item.Name == "March2012 Existing SWM With Structures CalibratedRegFuture").FirstOrDefault().Glyphs.Where(Item => Item.Comments != null && Item.Comments.IndexOf("Nash to Stand") > -1);
        
        
        foreach (var glyph in oldGlyphs)
        {
          // Matching uses NHYD alone, so the pairing depends on both scenarios numbering their
          // hydrographs alike.
          var fromGlyph = fromScenario.GetGlyphByHydroGraphNumber(glyph.NHYD);
          glyph.Geometry = fromGlyph.Geometry;
          glyph.Id = fromGlyph.Id;
        }
      }

        #endregion
    }
}

/*
 * WPF dialog that hosts the ESRI symbology control in a Windows Forms host and lets the user pick
 * a symbol of one style class and edit its colour, size and angle. Picking an item reads the
 * symbol's values into the bindable properties; editing those properties writes them back into the
 * picked symbol and rebuilds the preview bitmap, raising PropertyChanged so bindings refresh.
 * Confirming stores an id derived from the picked item and closes with a true DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Forms.Integration;

using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS;
using ESRI.ArcGIS.Geodatabase;
using System.Drawing.Imaging;
using ESRI.ArcGIS.Carto;

using ThirdParty.Logger;

namespace GIS.BusinessObjects.LayerProperties
{
    /// <summary>
    /// Interaction logic for SymbologyEdit.xaml
    /// </summary>
    public partial class SymbologyEdit : Window, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// ESRI symbol selection control
        /// </summary>
        private AxSymbologyControl _axSymbologyControl;

        /// <summary>
        /// The currently selected symbol style
        /// </summary>
        private IStyleGalleryItem _styleGalleryItem;

        /// <summary>
        /// The symbol style of the selected layer
        /// </summary>
        private ISymbologyStyleClass _symbologyStyleClass;

        /// <summary>
        /// Color of the selected symbol
        /// </summary>
        private Color _symbolColor;

        /// <summary>
        /// Size of the selected symbol
        /// </summary>
        private double _symbolSize;

        /// <summary>
        /// Angle of the selected symbol
        /// </summary>
        private double _symbolAngle;
        #endregion

        #region Properties

        /// <summary>
        /// Style selected in the ESRI control
        /// </summary>
        public IStyleGalleryItem StyleGalleryItem
        {
            get { return _styleGalleryItem; }
            // Assigning here only stores the item; unlike a selection in the control, it neither
            // reads its values into the properties nor refreshes the preview.
            set
            {
                _styleGalleryItem = value;
            }
        }

        /// <summary>
        /// Image showing the selected symbol
        /// </summary>
        public BitmapImage SymbologlyPreview { get; set; }

        /// <summary>
        /// Color of the symbol
        /// </summary>
        public Color SymbolColor
        {
            get { return _symbolColor; }
            // Only notifies; the colour picker handler applies the colour to the symbol itself.
            set
            {
                _symbolColor = value;
                OnPropertyChanged("SymbolColor");
            }
        }

        /// <summary>
        /// Size of the symbol
        /// </summary>
        public double SymbolSize
        {
            get { return _symbolSize; }
            // Each set pushes the new size, and for markers the current angle, into the symbol and
            // rebuilds the preview through UpdateImage(false).
            set
            {
                _symbolSize = value;
                UpdateImage(false);
                OnPropertyChanged("SymbolSize");
            }
        }

        /// <summary>
        /// Angle of the symbol
        /// </summary>
        public double SymbolAngle
        {
            get { return _symbolAngle; }
            set
            {
                _symbolAngle = value;
                UpdateImage(false);
                OnPropertyChanged("SymbolAngle");
            }
        }

        /// <summary>
        /// Check if the angle changing selection should show
        /// </summary>
        public bool ShowAngle
        {
            // Angle editing applies to marker symbols only; these flags read the style class fixed
            // in the constructor and raise no change notification.
            get { return (_symbologyStyleClass.StyleClass == esriSymbologyStyleClass.esriStyleClassMarkerSymbols); }
        }

        /// <summary>
        /// Check if any options (colour, size etc) should be shown
        /// </summary>
        public bool ShowOptions
        {
            get
            {
                // True for marker and line classes, the only symbol kinds the colour, size and
                // angle code handles.
                return ((_symbologyStyleClass.StyleClass == esriSymbologyStyleClass.esriStyleClassMarkerSymbols)
                || (_symbologyStyleClass.StyleClass == esriSymbologyStyleClass.esriStyleClassLineSymbols));
            }
        }

        /// <summary>
        /// The id of the symbol
        /// </summary>
        public int GalleryId { get; set; }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="symbologyStyleClass"></param>
        public SymbologyEdit(ISymbologyStyleClass symbologyStyleClass)
        {
            // Any failure while building or hosting the control is logged at debug level and
            // swallowed, so the window is still constructed.
            try
            {
                _symbologyStyleClass = symbologyStyleClass;

                InitializeComponent();

                _axSymbologyControl = new AxSymbologyControl();
                _wfhSymbologyCatalogue.Child = _axSymbologyControl;

                _axSymbologyControl.OnItemSelected += axSymbologyControl_OnItemSelected;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void SymbolEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The style file comes from the active ArcGIS runtime's install path, and the
                // control is then limited to the style class given to the constructor.
                _axSymbologyControl.LoadStyleFile(RuntimeManager.ActiveRuntime.Path + @"\Styles\ESRI.ServerStyle");
                _axSymbologyControl.StyleClass = _symbologyStyleClass.StyleClass;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        /// <summary>
        /// OK button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a selection the dialog stays open and shows a message.
                if (_styleGalleryItem == null)
                {
                    MessageBox.Show(Properties.Resources.SYMBOLOGYEDIT_E_SELECTSYMBOL, Title, MessageBoxButton.OK,
                        MessageBoxImage.Hand, MessageBoxResult.OK);
                }
                else
                {
                    // The stored id is one less than the gallery item's ID, e.g. item 5 gives 4;
                    // setting DialogResult closes a window shown with ShowDialog.
                    GalleryId = _styleGalleryItem.ID - 1;
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            
        }

        /// <summary>
        /// Colour of the symbol changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cpLabelColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // Colour changes before any symbol is picked are ignored entirely, SymbolColor
            // included.
            if (_styleGalleryItem != null)
            {
                SymbolColor = e.NewValue;

                IRgbColor color = new RgbColor
                {
                    Red = Convert.ToInt32(e.NewValue.R),
                    Green = Convert.ToInt32(e.NewValue.G),
                    Blue = Convert.ToInt32(e.NewValue.B)
                };

                // Only these four symbol interfaces receive the colour; any other item keeps its
                // own while SymbolColor still changes.
                if (_styleGalleryItem.Item is ISimpleMarkerSymbol)
                {
                    (_styleGalleryItem.Item as ISimpleMarkerSymbol).Color = color;
                }
                else if (_styleGalleryItem.Item is IMultiLayerMarkerSymbol)
                {
                    (_styleGalleryItem.Item as IMultiLayerMarkerSymbol).Color = color;
                }
                else if (_styleGalleryItem.Item is ISimpleLineSymbol)
                {
                    (_styleGalleryItem.Item as ISimpleLineSymbol).Color = color;
                }
                else if (_styleGalleryItem.Item is IMultiLayerLineSymbol)
                {
                    (_styleGalleryItem.Item as IMultiLayerLineSymbol).Color = color;
                }

                // False keeps the properties as the source, so size and angle are written into the
                // symbol instead of read from it.
                UpdateImage(false);
            }
        }

        /// <summary>
        /// Symbol selected in the ESRI control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void axSymbologyControl_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e)
        {
            try
            {
                _styleGalleryItem = e.styleGalleryItem as IStyleGalleryItem;
                UpdateImage();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Update the symbol preview image
        /// </summary>
        private void UpdateImage(bool updateSymbolProperties = true)
        {
            // Setting SymbolSize or SymbolAngle before any symbol is picked just stores the value,
            // since this returns at once.
            if (_styleGalleryItem == null) return;

            var symbolThumbnail = _symbologyStyleClass.PreviewItem(_styleGalleryItem, 100, 88);
            // The 100 by 88 preview comes back as a bitmap handle, converted to a GDI+ image and
            // saved as BMP into memory for WPF.
            var image = System.Drawing.Image.FromHbitmap(new System.IntPtr(symbolThumbnail.Handle));

            var bitmapStream = new MemoryStream();
            image.Save(bitmapStream, ImageFormat.Bmp);

            //We need to query the colours, size and angle so we can set the textboxes correctly
            //and save it into our map layer and symbol table
            if (updateSymbolProperties)
            {
                // Reading goes through the property setters, which call back into
                // UpdateImage(false); that nested call only writes values and sets no properties,
                // so recursion stops after one level.
                AssignStyleToProperties();
            }
            else
            {
                AssignPropertiesToStyle();
            }
            SymbologlyPreview = new BitmapImage();
            SymbologlyPreview.BeginInit();
            // Saving leaves the stream at its end; rewinding lets the BitmapImage decode from the
            // first byte.
            bitmapStream.Position = 0;
            SymbologlyPreview.StreamSource = bitmapStream;
            SymbologlyPreview.EndInit();

            // SymbologlyPreview is an auto-property, so bindings learn of the new image only
            // through this explicit notification.
            OnPropertyChanged("SymbologlyPreview");
        }

        /// <summary>
        /// Assign the style to the symbology editor fields
        /// </summary>
        private void AssignStyleToProperties()
        {
            // White is reported when the item is none of the four handled symbol interfaces.
            int red = 255;
            int green = 255;
            int blue = 255;

            if (_styleGalleryItem.Item is IMultiLayerMarkerSymbol)
            {
                GISFunctions.GetRGB((_styleGalleryItem.Item as IMultiLayerMarkerSymbol).Color.RGB, out red, out green, out blue);
                // The angle is read before SymbolSize is set because that setter writes the
                // current SymbolAngle into the symbol; reading afterwards would return the
                // previous editor value instead of this symbol's.
                double angle = (_styleGalleryItem.Item as IMultiLayerMarkerSymbol).Angle;
                SymbolSize = (_styleGalleryItem.Item as IMultiLayerMarkerSymbol).Size;
                SymbolAngle = angle;
            }
            else if (_styleGalleryItem.Item is ISimpleMarkerSymbol)
            {
                GISFunctions.GetRGB((_styleGalleryItem.Item as ISimpleMarkerSymbol).Color.RGB, out red, out green, out blue);
                double angle = (_styleGalleryItem.Item as ISimpleMarkerSymbol).Angle;
                SymbolSize = (_styleGalleryItem.Item as ISimpleMarkerSymbol).Size;
                SymbolAngle = angle;
            }
            else if (_styleGalleryItem.Item is ISimpleLineSymbol)
            {
                GISFunctions.GetRGB((_styleGalleryItem.Item as ISimpleLineSymbol).Color.RGB, out red, out green, out blue);
                // Line symbols have no angle, so SymbolAngle keeps whatever value it already had.
                SymbolSize = (_styleGalleryItem.Item as ISimpleLineSymbol).Width;
            }
            else if (_styleGalleryItem.Item is IMultiLayerLineSymbol)
            {
                GISFunctions.GetRGB((_styleGalleryItem.Item as IMultiLayerLineSymbol).Color.RGB, out red, out green, out blue);
                SymbolSize = (_styleGalleryItem.Item as IMultiLayerLineSymbol).Width;
            }

            // Set last; its setter only notifies, so this does not feed back into the symbol.
            SymbolColor = Color.FromRgb(Convert.ToByte(red), Convert.ToByte(green), Convert.ToByte(blue));
        }

        /// <summary>
        /// Assign the symbology edit fields to the properties of the style
        /// </summary>
        private void AssignPropertiesToStyle()
        {
            // Checks run in the same order as AssignStyleToProperties, multilayer markers first;
            // colour is not written here because the colour picker handler sets it directly.
            if (_styleGalleryItem.Item is IMultiLayerMarkerSymbol)
            {
                (_styleGalleryItem.Item as IMultiLayerMarkerSymbol).Size = SymbolSize;
                (_styleGalleryItem.Item as IMultiLayerMarkerSymbol).Angle = SymbolAngle;
            }
            else if (_styleGalleryItem.Item is ISimpleMarkerSymbol)
            {
                (_styleGalleryItem.Item as ISimpleMarkerSymbol).Size = SymbolSize;
                (_styleGalleryItem.Item as ISimpleMarkerSymbol).Angle = SymbolAngle;
            }
            else if (_styleGalleryItem.Item is ISimpleLineSymbol)
            {
                (_styleGalleryItem.Item as ISimpleLineSymbol).Width = SymbolSize;
            }
            else if (_styleGalleryItem.Item is IMultiLayerLineSymbol)
            {
                (_styleGalleryItem.Item as IMultiLayerLineSymbol).Width = SymbolSize;
            }
        }

        public void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

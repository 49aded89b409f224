/*
 * Backs a layer-properties dialog with three tabs: a single symbol, unique-value categories and a
 * stretched color ramp for rasters. The constructor reads the layer's current renderer once to
 * fill the tabs. For feature layers it fills the preview, the unique rows and the field list; for
 * raster layers it fills the color ramp previews. Each command opens a SymbologyEdit dialog or
 * reads a selection, then writes the result straight into the layer's live renderer. It also keeps
 * LayerRendererType, UniqueValues, the preview images and SymbolGalleryIds in step. The Is*
 * properties always re-read the live renderer. Most failures are caught and logged through
 * Logger.Log.Debug rather than rethrown, and only the raster commands refresh the active view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using System.Windows.Media;
using ESRI.ArcGIS.Display;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Input;
using ESRI.ArcGIS.Controls;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using System.Windows;
using ESRI.ArcGIS.Geometry;
using ThirdParty.Logger;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects.Properties;

namespace GIS.BusinessObjects.LayerProperties
{
    /// <summary>
    /// View model class for LayerProprties Single symbol and Unique symbol
    /// </summary>
    public class GISLayerPropertiesViewModel : ViewModelBase
    {
        #region "Private members"
        /// <summary>
        /// The layer being edited, either a feature layer or a raster layer. Its renderer is read
        /// and replaced in place, so changes take effect on the layer as soon as a command runs.
        /// </summary>
        private ILayer _layer;
        /// <summary>
        /// Used only by the raster color ramp commands, to redraw this layer after its ramp
        /// changes.
        /// </summary>
        private IActiveView _activeView;
        /// <summary>
        /// Created only for geo feature layers, before PopulateRendererValues runs, because that
        /// method and SingleSymbolEditExecute set its ImageSource directly; it stays null for
        /// raster layers.
        /// </summary>
        private ImageBrush _singleSymbolPreview;        
        /// <summary>
        /// Symbol family matching the layer's geometry or raster type. It drives the SymbologyEdit
        /// dialogs, renders every preview image and supplies the color ramps, whose item order
        /// matches ColorRamps.
        /// </summary>
        private ISymbologyStyleClass _symbologyStyleClass;        
        private MTObservableCollection<UniqueValueSymbolRow> _uniqueValues;
        private MTObservableCollection<string> _layerFields;
        private string _selectedField;
        /// <summary>
        /// Base symbol chosen through SetDefaultSymbolCommand; when null, UniqueSymbolAddExecute
        /// falls back to the first item of the style class.
        /// </summary>
        private ISymbol _defaultSymbol;

        #region "Commands"        
        private RelayCommand _singleSymbolEditCommand;
        private RelayCommand _uniqueSymbolAddCommand;
        private RelayCommand _setDefaultSymbolCommand;
        private RelayCommand _applyColorRampCommand;
        private RelayCommand _clearColorRampCommand;
        #endregion "Commands"
        #endregion "Private members"

        #region "Properties"
        /// <summary>
        /// Preview image of the symbol
        /// </summary>
        public ImageBrush SingleSymbolPreview
        {
            get
            {
                return _singleSymbolPreview;
            }
            set
            {
                _singleSymbolPreview = value;
                OnPropertyChanged("SingleSymbolPreview");
            }
        }

        /// <summary>
        /// Reads and writes the label of the live simple renderer, and returns an empty string for
        /// any other renderer or for a raster layer. The setter drops the value silently in those
        /// cases but still raises the change notification.
        /// </summary>
        public string SingleSymbolLabel
        {
            get
            {
                IGeoFeatureLayer pGeoFeatureLayer = _layer as IGeoFeatureLayer;
                string sLabel = string.Empty;
                if (pGeoFeatureLayer != null)
                {
                    if (pGeoFeatureLayer.Renderer is ISimpleRenderer)
                    {
                        sLabel = (pGeoFeatureLayer.Renderer as ISimpleRenderer).Label;                        
                    }
                }
                return sLabel;
            }
            set
            {
                IGeoFeatureLayer pGeoFeatureLayer = _layer as IGeoFeatureLayer;
                if (pGeoFeatureLayer != null)
                {
                    if (pGeoFeatureLayer.Renderer is ISimpleRenderer)
                    {
                        (pGeoFeatureLayer.Renderer as ISimpleRenderer).Label = value;
                    }
                }
                OnPropertyChanged("SingleSymbolLabel");
            }
        }
        /// <summary>
        /// Selected field for creating symbols
        /// </summary>
        public string SelectedField
        {
            get
            {
                return _selectedField;
            }
            set
            {
                _selectedField = value;
                OnPropertyChanged("SelectedField");
            }
        }
        /// <summary>
        /// Index of selected color ramp
        /// </summary>
        public int SelectedColorRampIndex
        {
            // Position of the chosen ramp in _symbologyStyleClass, which also matches its position
            // in ColorRamps because both come from the same loop in the constructor.
            // ClearColorRampExecute sets it to -1. No change notification is raised.
            get; set;
        }
        /// <summary>
        /// Collection of unique symbols
        /// </summary>
        public MTObservableCollection<UniqueValueSymbolRow> UniqueValues
        {
            // Created lazily, so bindings never see null, even for raster layers that never fill
            // it.
            get { if (_uniqueValues == null) _uniqueValues = new MTObservableCollection<UniqueValueSymbolRow>(); return _uniqueValues; }
            set { _uniqueValues = value; OnPropertyChanged("UniqueValues"); }
        }
        /// <summary>
        /// Collection of the layer field
        /// </summary>
        public MTObservableCollection<string> LayerFields
        {
            // Filled by the constructor with the feature class's field names in schema order; it
            // stays empty for raster layers.
            get { if (_layerFields == null) _layerFields = new MTObservableCollection<string>(); return _layerFields; }
            set { _layerFields = value; OnPropertyChanged("LayerFields"); }
        }
        /// <summary>
        /// Color ramps
        /// </summary>
        public List<BitmapImage> ColorRamps
        {
            // Filled only for raster layers, with one 350x20 preview per style class item; an
            // entry is null when its preview failed to render.
            get; set;
        }
        /// <summary>
        /// Renderer type - Simple, UniqueValue, Stretched
        /// </summary>
        public LayerRendererType LayerRendererType
        {
            // Set by the constructor and by each command that swaps or edits a renderer. It raises
            // no change notification, so bindings read it only when they re-query.
            get; set;
        }
        /// <summary>
        /// Verify  the current renderer is simple renderer of the layer.
        /// </summary>
        public bool IsSimpleRenderer
        {
            // Checked against the live renderer on each read, so it reflects a renderer swapped by
            // SingleSymbolEditExecute or UniqueSymbolAddExecute.
            get
            {
                if (!(_layer is IGeoFeatureLayer))
                    return false;

                if (!((_layer as IGeoFeatureLayer).Renderer is ISimpleRenderer))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Verify  the current renderer is unique renderer of the layer.
        /// </summary>
        public bool IsUniqueValueRenderer
        {
            get
            {
                if (!(_layer is IGeoFeatureLayer))
                    return false;

                if (!((_layer as IGeoFeatureLayer).Renderer is IUniqueValueRenderer))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Verify  the current renderer is stretched color ramp renderer of the layer.
        /// </summary>
        public bool IsStretchColorRampRenderer
        {
            // False for feature layers and for raster layers using any other raster renderer.
            get
            {
                if (!(_layer is IRasterLayer))
                    return false;

                if (!((_layer as IRasterLayer).Renderer is IRasterStretchColorRampRenderer))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Verify the current layer is a feature layer
        /// </summary>
        public bool IsFeatureLayer
        {
            get
            {
                if (!(_layer is IFeatureLayer))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Verify the current layer is a raster layer
        /// </summary>
        public bool IsRasterLayer
        {
            get
            {
                if (!(_layer is IRasterLayer))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Maps each symbol applied in this dialog to its gallery id, and unique-value symbols
        /// generated automatically get id 0. Dictionary.Add throws for a key already present; the
        /// callers' catch blocks then log it, after the renderer has already been changed.
        /// </summary>
        public Dictionary<ISymbol, int> SymbolGalleryIds { get; set; }
        #endregion "Properties"

        #region "Constructor"
        /// <summary>
        /// Constructor with layer and its active view
        /// </summary>
        /// <param name="layer">Current layer</param>
        /// <param name="activeView">Current active view</param>
        public GISLayerPropertiesViewModel(ILayer layer, IActiveView activeView)
        {
            // The whole setup is guarded, so an exception leaves the object partly filled and only
            // logged; for example, fields may be missing if the preview step threw.
            try
            {
                SymbolGalleryIds = new Dictionary<ISymbol, int>();
                ColorRamps = new List<BitmapImage>();
                _layer = layer;
                _activeView = activeView;
                // For the given layer type, the symbology style class (symbol gallery tab) changes.
                // For e.g. for polygon feature, the _symbologyStyleClass is esriSymbologyStyleClass.esriStyleClassFillSymbols.
                // _symbologyStyleClass is a pointer to a symbol family. For more information, refer the following link
                // http://resources.arcgis.com/en/help/main/10.1/index.html#//002v00000016000000                                  
                _symbologyStyleClass = GISFunctions.GetSymbologyClass(_layer);

                if (_layer is IGeoFeatureLayer)
                {
                    // Must exist before PopulateRendererValues, which assigns its ImageSource.
                    _singleSymbolPreview = new ImageBrush();
                    // Reads the current simple or unique renderer into the preview, label and
                    // unique rows before the field list is built.
                    PopulateRendererValues();

                    // Every field of the feature class is listed, so the user can pick any of them
                    // as the category field for unique values.
                    for (int j = 0; j < (_layer as IFeatureLayer).FeatureClass.Fields.FieldCount; j++)
                    {
                        LayerFields.Add((_layer as IFeatureLayer).FeatureClass.Fields.get_Field(j).Name);
                    }
                }
                else if (_layer is IRasterLayer)
                {
                    // A raster layer is always treated as stretched here, whatever renderer it
                    // actually has.
                    LayerRendererType = LayerRendererType.Stretched;
                    // Item i of the style class gets preview i, which keeps SelectedColorRampIndex
                    // valid for both ColorRamps and _symbologyStyleClass.GetItem.
                    for (int i = 0; i < _symbologyStyleClass.get_ItemCount(Type.Missing); i++)
                    {
                        ColorRamps.Add(GetPreviewImage(_symbologyStyleClass.GetItem(i), 350, 20));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion "Constructor"

        #region "Single symbol properties - Called by Single symbol tab"
        /// <summary>
        /// Calls Single symbol edit
        /// </summary>
        public ICommand SingleSymbolEditCommand
        {
            get
            {
                if (_singleSymbolEditCommand == null)
                {
                    // The command ignores its parameter and is built once, on first access.
                    _singleSymbolEditCommand = new RelayCommand(param => this.SingleSymbolEditExecute());
                }
                return _singleSymbolEditCommand;
            }
        }
        /// <summary>
        /// After the dialog is accepted, a unique-value renderer is replaced by a fresh simple
        /// renderer, and the chosen symbol is assigned to it. The preview, LayerRendererType and
        /// SymbolGalleryIds are then updated.
        /// </summary>
        private void SingleSymbolEditExecute()
        {
            try
            {
                SymbologyEdit pSymbologyEdit = new SymbologyEdit(_symbologyStyleClass);
                pSymbologyEdit.Owner = System.Windows.Application.Current.MainWindow;

                // ShowDialog returns a nullable bool, and the layer is changed only when it is
                // true.
                if (pSymbologyEdit.ShowDialog().Value)
                {
                    IGeoFeatureLayer pGeoFeatureLayer = _layer as IGeoFeatureLayer;

                    if (pGeoFeatureLayer.Renderer is IUniqueValueRenderer)
                    {
                        // The new simple renderer has no symbol until the next statement assigns
                        // the chosen one; the old unique values are dropped from the layer.
                        IFeatureRenderer renderer = new SimpleRendererClass();
                        pGeoFeatureLayer.Renderer = renderer;
                    }

                    ((pGeoFeatureLayer.Renderer as ISimpleRenderer)).Symbol = pSymbologyEdit.StyleGalleryItem.Item as ISymbol;
                    // The preview is rendered from the chosen gallery item at the default 80x50
                    // size.
                    _singleSymbolPreview.ImageSource = GetPreviewImage(pSymbologyEdit.StyleGalleryItem);
                    LayerRendererType = LayerRendererType.Simple;
                    SymbolGalleryIds.Add(pSymbologyEdit.StyleGalleryItem.Item as ISymbol, pSymbologyEdit.GalleryId);
                    // The property is raised by name because ImageSource was changed on the
                    // existing brush, not by the setter.
                    OnPropertyChanged("SingleSymbolPreview");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion "Single symbol properties"

        #region "Unique Symbol properties - Called by Unique Symbol tab"
        /// <summary>
        /// Unique add symbol command
        /// </summary>
        public ICommand UniqueSymbolAddCommand
        {
            get
            {
                if (_uniqueSymbolAddCommand == null)
                {
                    _uniqueSymbolAddCommand = new RelayCommand(param => this.UniqueSymbolAddExecute());
                }
                return _uniqueSymbolAddCommand;
            }
        }
        /// <summary>
        /// Add the unique value symbols
        /// </summary>
        private void UniqueSymbolAddExecute()
        {
            // This guard sits outside the try, so it runs before any renderer is touched.
            if (string.IsNullOrEmpty(SelectedField))
            {
                System.Windows.MessageBox.Show("Please select a field first.", "Categories Symbology", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            IGeoFeatureLayer pGeoFeatureLayer;
            IUniqueValueRenderer pUniqueValueRenderer;
            IRandomColorRamp pColorChooser;
            IFeatureCursor pFeatureCursor;
            IFeature pFeature;
            IFields pFields;
            IColor pColor;
            string sValue;

            ISymbol pSymbol;
            IEnumColors pColors;
            List<string> uniqueValueList = new List<string>();

            try
            {
                pGeoFeatureLayer = _layer as IGeoFeatureLayer;
                // Nothing happens for any other renderer type, such as a class-breaks renderer.
                if (pGeoFeatureLayer.Renderer is ISimpleRenderer || pGeoFeatureLayer.Renderer is IUniqueValueRenderer)
                {
                    // The check is short-circuited, so GetCurrentUniqueRendererField runs only
                    // when the renderer is unique-value. Example: with the renderer keyed on TYPE
                    // and ZONE selected, the user is asked; Yes builds a new renderer and clears
                    // the rows, and No leaves everything unchanged. With TYPE selected again, the
                    // existing renderer is reused and only new values are appended.
                    if (IsSimpleRenderer || GetCurrentUniqueRendererField() != SelectedField)
                    {
                        if (System.Windows.MessageBox.Show(Resources.GISLAYERPROPERTIES_W_ADDVALUES, Resources.GISLAYERPROPERTIES_TITLE,
                                                                MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            pUniqueValueRenderer = new UniqueValueRendererClass();
                            UniqueValues.Clear();
                        }
                        else
                            return;
                    }
                    else
                    {
                        pUniqueValueRenderer = pGeoFeatureLayer.Renderer as IUniqueValueRenderer;
                    }

                    //Create color ramp and use random color ramp
                    pColorChooser = new RandomColorRampClass();
                    // With no fixed seed, the random ramp can give different colors on each run.
                    pColorChooser.UseSeed = false;
                    // A null filter returns every feature. The second argument requests a
                    // recycling cursor, which reuses one feature object between calls, so only the
                    // string value of each feature is kept.
                    pFeatureCursor = pGeoFeatureLayer.FeatureClass.Search(null, true);

                    pFields = pGeoFeatureLayer.FeatureClass.Fields;
                    // FindField returns -1 for a name it cannot find.
                    int fieldIndex = pFields.FindField(SelectedField);

                    pFeature = pFeatureCursor.NextFeature();
                    // An empty feature class ends the command before any renderer change.
                    if (pFeature == null)
                    {
                        System.Windows.MessageBox.Show("There is no feature in the layer.", "Categories Symbology", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    while (pFeature != null)
                    {
                        // Values are compared as strings in the order first seen. Example: A, B,
                        // A, C gives the list A, B, C.
                        sValue = (pFeature.Value[fieldIndex]).ToString();
                        if (!uniqueValueList.Contains(sValue))
                        {
                            uniqueValueList.Add(sValue);
                        }
                        pFeature = pFeatureCursor.NextFeature();
                    }

                    if (uniqueValueList.Count == 0)
                    {
                        System.Windows.MessageBox.Show("The field is empty.", "Categories Symbology", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    if (uniqueValueList.Count > 0)
                    {
                        // The number of the color ramps for the layer equals to the number of the unique values in the field
                        pColorChooser.Size = uniqueValueList.Count;
                        bool bCreated;
                        pColorChooser.CreateRamp(out bCreated);
                        pColors = pColorChooser.Colors;
                        // Reset makes the first Next call return the first ramp color.
                        pColors.Reset();

                        // The renderer is keyed on one field, and its flag is true only when that
                        // field is a string field.
                        pUniqueValueRenderer.FieldCount = 1;
                        pUniqueValueRenderer.Field[0] = SelectedField;
                        pUniqueValueRenderer.FieldType[0] = pFields.Field[fieldIndex].Type == esriFieldType.esriFieldTypeString;
                        pUniqueValueRenderer.ColorScheme = "Custom";

                        // Features whose value matches no entry are drawn with the first symbol of
                        // the style class, because UseDefaultSymbol is switched on.
                        pUniqueValueRenderer.DefaultSymbol = (GISFunctions.SymbologyControl.GetStyleClass(_symbologyStyleClass.StyleClass) as ISymbologyStyleClass).GetItem(0).Item as ISymbol;
                        pUniqueValueRenderer.UseDefaultSymbol = true;

                        // Verify unique value doesn't already exist then add
                        foreach (String uniqueValue in uniqueValueList)
                        {
                            // Values already present in a reused renderer keep their symbols and
                            // rows untouched.
                            if (!UniqueRendererContiansField(pUniqueValueRenderer, uniqueValue))
                            {
                                // Each value starts from the same base object, either
                                // _defaultSymbol or the first gallery symbol, which is recolored
                                // in place on every pass.
                                pSymbol = _defaultSymbol ?? (GISFunctions.SymbologyControl.GetStyleClass(_symbologyStyleClass.StyleClass) as ISymbologyStyleClass).GetItem(0).Item as ISymbol;

                                // The base symbol is registered first; the cloned symbol set below
                                // replaces it for this value.
                                pUniqueValueRenderer.AddValue(uniqueValue, SelectedField, pSymbol);
                                pColor = pColors.Next();

                                // Only marker, line and fill style classes are recolored, through
                                // their multi-layer interfaces; any other class keeps the base
                                // symbol's color.
                                switch (_symbologyStyleClass.StyleClass)
                                {
                                    case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                                        (pSymbol as IMultiLayerMarkerSymbol).Color = pColor;
                                        break;
                                    case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                                        (pSymbol as IMultiLayerLineSymbol).Color = pColor;
                                        break;
                                    case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                                        (pSymbol as IMultiLayerFillSymbol).Color = pColor;
                                        break;
                                    default:
                                        break;
                                }

                                // The clone freezes this value's color. Without it, every value
                                // would share one object and show the last color assigned.
                                pSymbol = (pSymbol as IClone).Clone() as ISymbol;
                                pUniqueValueRenderer.set_Symbol(uniqueValue, pSymbol);
                                UniqueValues.Add(new UniqueValueSymbolRow(uniqueValue, uniqueValue, GetPreviewImage(pSymbol), pSymbol));
                                // Automatically generated symbols are recorded with gallery id 0.
                                SymbolGalleryIds.Add(pSymbol, 0);
                            }
                        }
                        (_layer as IGeoFeatureLayer).Renderer = pUniqueValueRenderer as IFeatureRenderer;
                        LayerRendererType = LayerRendererType.UniqueValue;
                        OnPropertyChanged("UniqueValues");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion "Unique Symbol properties"

        #region "Stretched color ramp properties - Called by Stretched color ramp tab"
        /// <summary>
        /// Set default symbol command
        /// </summary>
        public ICommand SetDefaultSymbolCommand
        {
            get
            {
                if (_setDefaultSymbolCommand == null)
                {
                    // The command ignores its parameter and is built once, on first access.
                    _setDefaultSymbolCommand = new RelayCommand(param => this.SetDefaultSymbolCommandExecute());
                }
                return _setDefaultSymbolCommand;
            }
        }
        /// <summary>
        /// Set the default symbol for the unique values if they are added. 
        /// </summary>
        private void SetDefaultSymbolCommandExecute()
        {
            try
            {
                SymbologyEdit pSymbologyEdit = new SymbologyEdit(_symbologyStyleClass);
                pSymbologyEdit.Owner = System.Windows.Application.Current.MainWindow;

                if (pSymbologyEdit.ShowDialog().Value)
                {
                    _defaultSymbol = pSymbologyEdit.StyleGalleryItem.Item as ISymbol;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Apply color ramp command
        /// </summary>
        public ICommand ApplyColorRampCommand
        {
            get
            {
                if (_applyColorRampCommand == null)
                {
                    // The command ignores its parameter and is built once, on first access.
                    _applyColorRampCommand = new RelayCommand(param => this.ApplyColorRampExecute());
                }
                return _applyColorRampCommand;
            }
        }
        /// <summary>
        /// Applies the selected color ramp for the layer
        /// </summary>
        private void ApplyColorRampExecute()
        {
            // The ramp taken from the style class at SelectedColorRampIndex matches the preview at
            // the same index in ColorRamps. On a feature layer or a non-stretch renderer, the
            // casts yield null and the resulting exception is logged.
            try
            {
                (((_layer as IRasterLayer).Renderer) as IRasterStretchColorRampRenderer).ColorRamp = _symbologyStyleClass.GetItem(SelectedColorRampIndex).Item as ESRI.ArcGIS.Display.IColorRamp;
                // Only this layer's geography phase is redrawn, not the whole map.
                _activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, _layer, null);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Clear color ramp command
        /// </summary>
        public ICommand ClearColorRampCommand
        {
            get
            {
                if (_clearColorRampCommand == null)
                {
                    // The command ignores its parameter and is built once, on first access.
                    _clearColorRampCommand = new RelayCommand(param => this.ClearColorRampExecute());
                }
                return _clearColorRampCommand;
            }
        }
        /// <summary>
        /// Removes the stretch renderer's ramp and resets the selection index, then redraws the
        /// layer.
        /// </summary>
        private void ClearColorRampExecute()
        {
            try
            {
                ((_layer as IRasterLayer).Renderer as IRasterStretchColorRampRenderer).ColorRamp = null;
                // -1 marks that no ramp is selected; ApplyColorRampExecute with -1 would fail
                // inside its try and only log.
                SelectedColorRampIndex = -1;
                _activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, _layer, null);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion "Stretched color ramp properties"

        #region "Misc methods"
        /// <summary>
        /// Returns the preview image of the symbol
        /// </summary>
        /// <param name="symbol">Input symbol</param>
        /// <returns></returns>
        private BitmapImage GetPreviewImage(ISymbol symbol)
        {
            // Wraps a bare symbol in a gallery item so that the overload below can render it at
            // the default 80x50 size.
            IStyleGalleryItem styleGalleryItenm = new ServerStyleGalleryItemClass();
            styleGalleryItenm.Item = symbol;
            return GetPreviewImage(styleGalleryItenm);
        }
        /// <summary>
        /// Returns the preview image with the specified width and height
        /// </summary>
        /// <param name="styleGalleryItem">Style gallery item</param>
        /// <param name="width">Width of the image</param>
        /// <param name="height">Height of the image</param>
        /// <returns></returns>
        private BitmapImage GetPreviewImage(IStyleGalleryItem styleGalleryItem, int width = 80, int height = 50)
        {
            // Stays null when rendering fails, so callers may store a null image in a row or in
            // ColorRamps.
            BitmapImage previewBitmapImage = null;
            try
            {                
                // PreviewItem draws the item through the style class and returns a picture whose
                // Handle is a GDI bitmap handle. FromHbitmap turns that handle into a GDI+ Bitmap,
                // which is then re-encoded for WPF.
                Bitmap tempBitmap = System.Drawing.Bitmap.FromHbitmap(new System.IntPtr(_symbologyStyleClass.PreviewItem(styleGalleryItem, width, height).Handle));
                MemoryStream ms = new MemoryStream();
                // BMP keeps the pixels lossless. The stream is rewound after saving, because
                // BitmapImage reads from the stream's current position.
                tempBitmap.Save(ms, ImageFormat.Bmp);                
                ms.Position = 0;
                previewBitmapImage = new BitmapImage();
                previewBitmapImage.BeginInit();
                previewBitmapImage.StreamSource = ms;
                // After EndInit, the WPF image is built from the BMP bytes in the stream.
                previewBitmapImage.EndInit();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return previewBitmapImage;
        }
        /// <summary>
        /// Populate the renderer values in the Symbol tabs
        /// </summary>
        private void PopulateRendererValues()
        {
            // Called only from the constructor, for geo feature layers, after _singleSymbolPreview
            // has been created. Renderers that are neither simple nor unique-value leave the tabs
            // at their defaults.
            IStyleGalleryItem styleGalleryItem;

            if (((_layer as IGeoFeatureLayer).Renderer is ISimpleRenderer))
            {
                ISimpleRenderer pSimpleRenderer = (_layer as IGeoFeatureLayer).Renderer as ISimpleRenderer;
                // Goes through the property setter, so the same label is written back to the
                // renderer and a notification is raised.
                SingleSymbolLabel = pSimpleRenderer.Label;
                styleGalleryItem = new ServerStyleGalleryItemClass();
                styleGalleryItem.Item = pSimpleRenderer.Symbol;
                styleGalleryItem.Name = "CurrentSymbol";
                _singleSymbolPreview.ImageSource = GetPreviewImage(styleGalleryItem);
                LayerRendererType = LayerRendererType.Simple;
            }
            else if (((_layer as IGeoFeatureLayer).Renderer is IUniqueValueRenderer))
            {
                IUniqueValueRenderer pUniqueValueRenderer = (_layer as IGeoFeatureLayer).Renderer as IUniqueValueRenderer;

                // Assigned to the field directly, so no UniqueValues notification is raised; the
                // rows below are added through the getter, which returns this new collection.
                _uniqueValues = new MTObservableCollection<UniqueValueSymbolRow>();

                // Add layer unique renderer values
                for (int i = 0; i < pUniqueValueRenderer.ValueCount; i++)
                {
                    // get_Value returns the renderer's value string, and that string is the key
                    // for its label and symbol; it is not a numeric position.
                    var uniqueValueIndex = pUniqueValueRenderer.get_Value(i);
                    var uniqueValueLabel = pUniqueValueRenderer.get_Label(uniqueValueIndex);
                    styleGalleryItem = new ServerStyleGalleryItemClass();

                    try
                    {
                        // A value without a readable symbol still gets a gallery item; the empty
                        // catch lets the row be built anyway.
                        styleGalleryItem.Item = pUniqueValueRenderer.get_Symbol(uniqueValueIndex);                        
                    }
                    catch { }

                    styleGalleryItem.Name = uniqueValueIndex;
                    UniqueValues.Add(new UniqueValueSymbolRow(uniqueValueIndex, uniqueValueLabel, GetPreviewImage(styleGalleryItem), pUniqueValueRenderer.get_Symbol(uniqueValueIndex)));
                    // Set only inside the loop, so a unique-value renderer with zero values leaves
                    // LayerRendererType unchanged.
                    LayerRendererType = LayerRendererType.UniqueValue;
                }
                // Preselects the renderer's first field, or an empty string when it has none, so a
                // later add compares against the right field.
                SelectedField = GetCurrentUniqueRendererField();
            }
        }
        /// <summary>
        /// Unique value symbol edit
        /// </summary>
        /// <param name="uniqueRow"></param>
        public void UniqueSymbolEdit(UniqueValueSymbolRow uniqueRow)
        {
            try
            {
                SymbologyEdit pSymbologyEdit = new SymbologyEdit(_symbologyStyleClass);
                pSymbologyEdit.Owner = System.Windows.Application.Current.MainWindow;

                if (pSymbologyEdit.ShowDialog().Value)
                {
                    if ((_layer as IGeoFeatureLayer).Renderer is IUniqueValueRenderer)
                    {
                        // Row setters raise their own notifications, so the symbol and image
                        // update in the grid.
                        uniqueRow.Symbol = pSymbologyEdit.StyleGalleryItem.Item as ISymbol;
                        uniqueRow.Image = GetPreviewImage(pSymbologyEdit.StyleGalleryItem);
                        ((_layer as IGeoFeatureLayer).Renderer as IUniqueValueRenderer).set_Symbol(uniqueRow.ValueIndex, uniqueRow.Symbol);
                        LayerRendererType = LayerRendererType.UniqueValue;
                        SymbolGalleryIds.Add(pSymbologyEdit.StyleGalleryItem.Item as ISymbol, pSymbologyEdit.GalleryId);
                        OnPropertyChanged("UniqueValues");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Get the renderer field for unique value symbols
        /// </summary>
        /// <returns></returns>
        private string GetCurrentUniqueRendererField()
        {
            // Returns the first renderer field, or an empty string when the renderer has no
            // fields. For a layer without a unique-value renderer, the failed access is logged and
            // the empty string is returned.
            string fieldName = string.Empty;

            try
            {
                IUniqueValueRenderer pUniqueValueRenderer = (_layer as IGeoFeatureLayer).Renderer as IUniqueValueRenderer;

                if (pUniqueValueRenderer.FieldCount > 0)
                {
                    fieldName = pUniqueValueRenderer.get_Field(0);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return fieldName;
        }
        /// <summary>
        /// Verify if fieldValue already exist or not. 
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private bool UniqueRendererContiansField(IUniqueValueRenderer renderer, string fieldValue)
        {
            // Any exception from the symbol lookup is treated as value absent, as is a null
            // symbol, so UniqueSymbolAddExecute adds the value.
            bool containsValue = false;
            try
            {
                containsValue = renderer.get_Symbol(fieldValue) != null;
            }
            catch (Exception)
            {}
            return containsValue;
        }
        #endregion "Misc methods"
    }

    /// <summary>
    /// One row of the unique-value grid. ValueIndex holds the renderer's value string used as its
    /// key, and Label is the text shown. Every setter raises PropertyChanged, so edits made by
    /// UniqueSymbolEdit show up in the bound row.
    /// </summary>
    public class UniqueValueSymbolRow : INotifyPropertyChanged
    {
        private string _valueIndex;
        private string _label;
        private BitmapImage _image;
        private ISymbol _symbol;

        /// <summary>
        /// UniqueSymbolAddExecute passes the same string as value and label; PopulateRendererValues
        /// passes the renderer's stored label.
        /// </summary>
        public UniqueValueSymbolRow(string valueIndex, string label, BitmapImage image, ISymbol symbol)
        {
            _valueIndex = valueIndex;
            _label = label;
            _image = image;
            _symbol = symbol;
        }

        public string ValueIndex
        {
            get
            {
                return _valueIndex;
            }

            set
            {
                _valueIndex = value;
                OnPropertyChanged("ValueIndex");
            }
        }

        public string Label
        {
            get
            {
                return _label;
            }

            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        public BitmapImage Image
        {
            get
            {
                return _image;
            }

            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        public ISymbol Symbol
        {
            get
            {
                return _symbol;
            }

            set
            {
                _symbol = value;
                OnPropertyChanged("Symbol");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

/*
 * Edits a list of land-use rows, each with a land cover, percentage and area, for the water
 * quality property of one or more hydrograph or wetland objects. The constructor takes the first
 * object's existing rows, if any, and hands them to WaterQualityEditorViewModel. It also hooks
 * cell edits so that changing either area or percent recomputes the other against the first
 * object's total area. On OK, the grid rows are copied into a new collection of the grid's source
 * type, and a serialized copy is set on every object. Totals are redisplayed whenever the current
 * cell changes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Linq.Expressions;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.Otthymo.HydroGraph;


namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for WaterQualityEditor.xaml
    /// </summary>
    public partial class WaterQualityEditor : Window
    {
        private WaterQualityEditorViewModel _viewModel;
        private VALRENOObject[] _sourceObjects;
        private string _propertyName;
        /// <summary>
        /// Starts empty and is replaced only when the first source object has a non-empty group.
        /// </summary>
        ObservableCollection<LandUseGroup> _existingGroup = new ObservableCollection<LandUseGroup>();


        public WaterQualityEditor(VALRENOObject[] sourceObjects, string propertyName, Attribute attribute)
        {
            _sourceObjects = sourceObjects;

            // Only the first object is consulted. A non-empty group is used as the same instance,
            // not a copy, while an empty or null group leaves a fresh collection.
            if (sourceObjects[0] is HydroGraph &&( sourceObjects[0] as HydroGraph).LandUseGroup != null)

                _existingGroup = (sourceObjects[0] as HydroGraph).LandUseGroup.Count() > 0 
                    ? (sourceObjects[0] as HydroGraph).LandUseGroup 
                    : new ObservableCollection<LandUseGroup>(); 

            else if (sourceObjects[0] is RouteWetland && (sourceObjects[0] as RouteWetland).LandUseGroup != null)

                _existingGroup = (sourceObjects[0] as RouteWetland).LandUseGroup.Count() > 0 
                    ? (sourceObjects[0] as RouteWetland).LandUseGroup 
                    : new ObservableCollection<LandUseGroup>(); 

            _propertyName = propertyName;

            DataContext = _viewModel = new WaterQualityEditorViewModel(_existingGroup);

            InitializeComponent();
            
            // Runs before the edit is committed, so the typed text is read from the editing
            // TextBox rather than from the row.
            _dgLandUse.CellEditEnding += (s, e) =>
                                             {
                                                 if (s != null)
                                                 {
                                                     decimal totalArea = default(decimal);
                                                     if (_sourceObjects[0] is HydroGraph)
                                                     {
                                                         // HydroGraph objects supply Area, and the StandHyd
                                                         // branch casts back to HydroGraph, which reads Area
                                                         // as declared on HydroGraph. RouteWetland objects
                                                         // supply CalculateWetlandArea, and objects of any
                                                         // other kind leave the total at zero.
                                                         totalArea = _sourceObjects[0] is HydroGraph ? _sourceObjects[0] is StandHyd ? ((HydroGraph)(_sourceObjects[0] as StandHyd)).Area : (_sourceObjects[0] as HydroGraph).Area : 0 ;
                                                     }
                                                     else if (_sourceObjects[0] is RouteWetland)
                                                     {
                                                         totalArea = _sourceObjects[0] is RouteWetland ? (_sourceObjects[0] as RouteWetland).CalculateWetlandArea() : 0;
                                                     }

                                                     var activeLandUseGroup = (LandUseGroup)((VALRENODataGrid)s).SelectedItem;

                                                     // Columns are told apart by lower-cased header text,
                                                     // so a header whose text differs from these strings
                                                     // gets no recalculation.
                                                     if (e.Column.Header.ToString().ToLower() == "area(ha)")
                                                     {
                                                         // A total area of zero turns this division into
                                                         // infinity or NaN rather than an exception. Text
                                                         // that does not parse leaves the other column as it is.
                                                         if (Double.TryParse(((TextBox)e.EditingElement).Text, out double area))
                                                             activeLandUseGroup.Percentage = Math.Round((area*100 / (double)totalArea), Settings.Singleton.Precision);
                                                     }
                                                     else if (e.Column.Header.ToString().ToLower() == "percent")
                                                     {
                                                         // Example: with a total of 20 ha, entering 25
                                                         // percent sets Area to 5, and entering 5 in area(ha)
                                                         // sets Percentage to 25. Both results are rounded to
                                                         // Settings.Singleton.Precision digits.
                                                         if (decimal.TryParse(((TextBox)e.EditingElement).Text, out decimal percent))
                                                             activeLandUseGroup.Area = Math.Round(((totalArea * percent) / 100 ), Settings.Singleton.Precision);
                                                     }

                                                 }
                                             };
            

        }

        private void _bnOK_Click(object sender, RoutedEventArgs e)
        {
            // The new collection must match the runtime type of ItemsSource, since it is created
            // and filled by reflection.
            Type targetType = ((VALRENODataGrid)_dgLandUse).ItemsSource.GetType();
            Type[] concreteTypes = new[] { targetType };

            try
            {
                // The first object's error text for this property, read through its string
                // indexer, blocks saving when it is non-empty.
                var errors = _sourceObjects[0][_propertyName];
                if (!String.IsNullOrEmpty(errors))
                {
                    MessageBox.Show(VO3.Properties.Resources.BO_E_FIXERRORS + errors, Title, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                else
                {
                    object newCollection = Activator.CreateInstance(targetType);
                    ICollectionView collectionView;
                    collectionView = CollectionViewSource.GetDefaultView(((VALRENODataGrid)_dgLandUse).ItemsSource);
                    MethodInfo addMethod = targetType.GetMethod("Add");
                    // Walks the default view in view order and skips the new-item placeholder, so
                    // the blank entry row is never saved.
                    if(collectionView.MoveCurrentToFirst()){
                        do
                        {
                            if (collectionView.CurrentItem != CollectionView.NewItemPlaceholder)
                            {
                                addMethod.Invoke(newCollection, new object[] { collectionView.CurrentItem });
                            }
                        } while (collectionView.MoveCurrentToNext());
                    }

                    for (int index = 0; index < _sourceObjects.Length; index++)
                    {
                        // Each pass replaces newCollection with a serialize-deserialize copy of
                        // itself, so every object receives its own separate instance rather than
                        // one shared list.
                        newCollection = VALRENO.Functions.CompressedDeserialize<object>(VALRENO.Functions.CompressedSerialize<object>(newCollection, concreteTypes, null), concreteTypes, _contractResolver);
                        _sourceObjects[index].GetType().GetProperty(_propertyName).SetValue(_sourceObjects[index], newCollection, null);
                    }
                    // Only the first object's EndEdit is called here.
                    _sourceObjects[0].EndEdit();
                    this.DialogResult = true;
                }
            }
            catch (Exception exc)
            {
                // On failure, the exception is logged and the dialog stays open.
                Logger.Log.Debug(exc);
            } 
        }


        private void _dgLandUse_CurrentCellChanged(object sender, EventArgs e)
        {
            // Totals are rounded to two places for display only.
            txtTotalPerc.Text = Math.Round(((VALRENODataGrid)_dgLandUse).ItemsSource.Cast<LandUseGroup>().Sum(p => p.Percentage), 2).ToString();
            txtTotalArea.Text = Math.Round(((VALRENODataGrid)_dgLandUse).ItemsSource.Cast<LandUseGroup>().Sum(p => p.Area), 2).ToString();
        }

        #region given codes

        /// <summary>
        /// Shared by all windows and passed to every deserialization in the OK handler.
        /// </summary>
        private static System.Data.Entity.Core.Objects.ProxyDataContractResolver _contractResolver =new System.Data.Entity.Core.Objects.ProxyDataContractResolver();
        #endregion
    }
}

/*
 * Dialog that lets a user map distinct source strings to members of an enum type and returns the
 * result in Lookup. The constructor builds the view model from the deduplicated strings and starts
 * Lookup empty. OK rebuilds Lookup from the rows and closes with DialogResult true. Cancel closes
 * with false and leaves Lookup untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Logger;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for EnumMapper.xaml
    /// </summary>
    public partial class EnumMapper : Window
    {
        #region Fields (1) 

        EnumMapperViewModel _viewmodel;

        #endregion Fields 

        #region Constructors (1) 

        public EnumMapper(Type propertyType, IEnumerable<string> values)
        {

            // Distinct gives one mapping row per source string, and the DataContext is assigned
            // before the XAML loads.
            this.DataContext = _viewmodel = new EnumMapperViewModel(propertyType, values.Distinct());

            InitializeComponent();

            Lookup = new Dictionary<string, Enum>();

        }

        #endregion Constructors 

        #region Properties (1) 

        public Dictionary<string, Enum> Lookup { get; set; }
        #endregion Properties 

        #region Methods (2) 

        // Private Methods (2) 
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Lookup.Clear();

                foreach (var obj in _viewmodel.MapObjects)
                {
                    // Rows with no enum chosen are left out. If two rows share a Source, the first
                    // one is kept and later ones are skipped rather than letting Add throw.
                    if (obj.Enum == null) continue;
                    else if (Lookup.ContainsKey(obj.Source)) continue;
                    else Lookup.Add(obj.Source, obj.Enum);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the dialog still closes with DialogResult true, so
                // a caller can receive a partly filled Lookup.
                Logger.Log.Debug(ex);
            }

            this.DialogResult = true;
            this.Close();
        }
        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        #endregion Methods 
    }
}

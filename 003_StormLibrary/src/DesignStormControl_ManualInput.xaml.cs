/*
 * Hosts the manual-input design storm view and supplies a converter that builds its rainfall
 * intensity header with units.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using StormLibrary.BusinessObjects;
using VO3.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for DesignStormControl_ManualInput.xaml
    /// </summary>
    public partial class DesignStormControl_ManualInput : UserControl
    {
        public DesignStormControl_ManualInput()
        {
            InitializeComponent();
        }
    }

    public class DesignStorm2HeaderUnitsConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Expects the control itself as the value, not its data. The units come from the Unit of a
        /// DesignStormManualInput context: Imperial gives "Rainfall Intensity (in/hr)" and any
        /// other unit gives "Rainfall Intensity (mm/hr)". Any other value or context leaves just
        /// "Rainfall Intensity".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "Rainfall Intensity";

            if( value is DesignStormControl_ManualInput &&
                ( value as DesignStormControl_ManualInput ).DataContext is DesignStormManualInput )
            {
                StormLibrary.BusinessObjects.DesignStorm mydesignStorm = ( ( value as DesignStormControl_ManualInput ).DataContext as DesignStormManualInput );

                if( mydesignStorm.Unit == VO3.BusinessObjects.Unit.Imperial )
                    result += " (in/hr)";
                else
                    result += " (mm/hr)";
            }

            return result;

        }

        /// <summary>
        /// Throws, so the header binding must not write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

/*
 * Switches one button between copying and pasting the A, B and C parameters of an IDF curve,
 * depending on the bound object. An IDFCurve context makes it a copy button: it wraps the curve in
 * a SimpleIDFABC and puts it on the clipboard in the Serializable format. A DesignStormIDF context
 * makes it a paste button: it reads that format back as an IIDFABC and assigns it to the storm's
 * IDFCurve. The button state is set when the DataContext changes, and the click handler checks the
 * context and the clipboard again itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for ABCControl.xaml
    /// </summary>
    public partial class ABCControl : UserControl
    {
        public ABCControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other context, including null, leaves the button's label, tooltip and enabled
            // state as they were.
            if( DataContext is IDFCurve )
            {
                bCopyPaste.Content = "Copy A,B,C";
                bCopyPaste.ToolTip = "Copy A,B,C values to be pasted in Chicago design storm";
                bCopyPaste.IsEnabled = true;
            }
            else if( DataContext is DesignStormIDF )
            {
                bCopyPaste.Content = "Paste A,B,C";
                bCopyPaste.ToolTip = "Paste A,B,C values";

                DataObject data = Clipboard.GetDataObject() as DataObject;

                if( data.GetDataPresent( DataFormats.Serializable ) )
                {
                    IIDFABC idfABC = data.GetData( DataFormats.Serializable ) as IIDFABC;
                    // Enabled only when the clipboard holds an object that casts to IIDFABC. This
                    // reflects the clipboard at the moment the context changed, not anything
                    // copied later, so the click handler repeats the check.
                    bCopyPaste.IsEnabled = ( idfABC != null );
                }
                else
                    bCopyPaste.IsEnabled = false;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IDFCurve myIDFCurve = DataContext as IDFCurve;

            if( myIDFCurve != null )
            {
                if( myIDFCurve.isABCValid )
                {
                    DataObject data = new DataObject();
                    data.SetData( DataFormats.Serializable, new SimpleIDFABC( myIDFCurve ) );
                    // Passing false means the data is not kept on the clipboard after this
                    // application exits.
                    Clipboard.SetDataObject( data, false );

                    MessageBox.Show( "The A,B,C values have been copied to clipboard. It could be pasted to a Chicago design storm.", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Asterisk );
                }
                else
                {
                    MessageBox.Show( "The A,B,C values are not valid.", StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Warning );
                }
            }
            else
            {
                DesignStormIDF designStormIDF = DataContext as DesignStormIDF;

                if( designStormIDF != null )
                {
                    DataObject data = Clipboard.GetDataObject() as DataObject;

                    if( data.GetDataPresent( DataFormats.Serializable ) )
                    {
                        IIDFABC idfABC = data.GetData( DataFormats.Serializable ) as IIDFABC;

                        if( idfABC != null )
                        {
                            designStormIDF.IDFCurve = idfABC;
                        }
                    }
                }
            }
        }
        
    }
}

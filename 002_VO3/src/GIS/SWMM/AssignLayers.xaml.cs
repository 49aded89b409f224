/*
 * A dialog that edits layer assignments directly on a GenericMap inside an edit session. BeginEdit
 * is called at construction, and EndEdit is called on OK only when the map reports no error for
 * "MicroDrainage". Any close without a true DialogResult calls CancelEdit.
 */
using System;
using System.Windows;
using VALRENO.Common;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for AssignLayers.xaml
    /// </summary>
    public partial class AssignLayers : Window
    {
        #region Constructor

        public AssignLayers(GenericMap map)
        {
            BindingErrorTraceListener.SetTrace();
            _genericMap = map;

            _genericMap.BeginEdit();
            InitializeComponent();
        }

        #endregion

        #region Properties

        public GenericMap Map
        {
            get { return _genericMap; }
        }

        #endregion

        #region Globals

        private GenericMap _genericMap;

        #endregion

        #region Private Methods

        private void AssigningLayers_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This covers Cancel, the title-bar close and closing after a failed OK, so edits are
            // kept only after a successful OK.
            if (!DialogResult.HasValue || !DialogResult.Value)
                _genericMap.CancelEdit();
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty indexer result is an error message; it is shown and the dialog stays
            // open with the edit still pending.
            if (!String.IsNullOrEmpty(_genericMap["MicroDrainage"]))
            {
                MessageBox.Show(_genericMap["MicroDrainage"], Title, MessageBoxButton.OK,
                                MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            else
            {
                // EndEdit runs before DialogResult is set; setting DialogResult to true closes the
                // window, and the closing handler then skips CancelEdit.
                _genericMap.EndEdit();
                DialogResult = true;
            }
        }

        # endregion
    }
}

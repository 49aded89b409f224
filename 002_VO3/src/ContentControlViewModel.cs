/*
 * Wraps a WPF Control in a pane view model, choosing its icon, title and content from a
 * ContentControlType. A PropertyGrid pane builds its own grid that also lists read-only
 * properties, while a GISAttributeTable pane takes the caller's title and control and starts
 * selected and active.
 */
#region

using System;
using System.Windows.Controls;
using VALRENO.Common;
using ThirdParty.Logger;

#endregion

namespace VO3
{
    public class ContentControlViewModel : PaneViewModel
    {
        #region Enums

        /// <summary>
        /// The various types of content control that may be created dynamically
        /// </summary>
        public enum ContentControlType
        {
            PropertyGrid,

            GISAttributeTable
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ContentControlViewModel.
        /// </summary>
        public ContentControlViewModel(ContentControlType controlType,
                                    string title = "",
                                    Control content = null)
        {
            // Any exception is only logged at debug level, so a failure leaves the pane with
            // whatever fields were set before it.
            try
            {
                ControlType = controlType;
                switch (controlType)
                {
                    case ContentControlType.PropertyGrid:
                        IconSource = new Uri("/VO;component/Images/DiagramDesigner/16x16/Properties.png", UriKind.RelativeOrAbsolute);
                        // Only this case creates Content itself; the title and content arguments
                        // are not used for this type.
                        Content = new System.Windows.Controls.WpfPropertyGrid.PropertyGrid();
                        ((System.Windows.Controls.WpfPropertyGrid.PropertyGrid)Content).ShowReadOnlyProperties = true;
                        break;
                    case ContentControlType.GISAttributeTable:
                        Title = title;
                        Content = content;
                        IsSelected = true;
                        IsActive = true;
                        break;

                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigning Content raises no change notification; call ContentChanged afterwards so bound
        /// views pick up the new control.
        /// </summary>
        public Control Content { get; set; }
        public ContentControlType  ControlType { get; set; }

        #endregion

        #region Methods

        public void ContentChanged()
        {
            OnPropertyChanged("Content");
        }

        #endregion
    }
}

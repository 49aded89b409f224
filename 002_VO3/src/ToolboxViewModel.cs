/*
 * Sets the pane's title from resources and its icon from a relative pack URI, adding no behavior
 * beyond PaneViewModel.
 */
using System;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.Properties;

namespace VO3
{
    public class ToolboxViewModel : PaneViewModel
    {
        #region Constructor

        public ToolboxViewModel()
        {
            Title = Resources.TOOLBOXVIEWMODEL_TITLE;
            IconSource = new Uri("/VO;component/Images/DiagramDesigner/16x16/Toolbox.png", UriKind.RelativeOrAbsolute);
        }

        #endregion
    }
}

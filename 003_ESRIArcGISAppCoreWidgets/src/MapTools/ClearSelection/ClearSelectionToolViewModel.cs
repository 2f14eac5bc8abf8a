/*
 * View model for the clear selection tool; its one action asks the map widget to clear the current
 * selection.
 */
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.ClearSelection
{
    class ClearSelectionToolViewModel : MapToolViewModel
    {
        #region Constructors

        public ClearSelectionToolViewModel(MapWidgetViewModel mapWidget, ClearSelectionTool tool) :
            base(mapWidget, tool)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// All clearing is delegated to MapWidget, so a MapWidget must be set before this runs.
        /// </summary>
        public void ClearSelection()
        {
            MapWidget.ClearSelection();

            
        }

        #endregion Public Methods
    }
}

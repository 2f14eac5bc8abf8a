using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map {
    /// <summary>
    /// Defines methods for toolbars hosted in MapWidget.
    /// </summary>
    public interface IMapWidgetToolbar {

        /// <summary>
        /// Gets the orientation of the toolbar
        /// </summary>
        Orientation Orientation { get; }
    }
}

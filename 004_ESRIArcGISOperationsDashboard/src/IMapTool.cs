using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// A map tool of an add-in. The object that implements it is also the element put on the map
    /// toolbar.
    /// </summary>
    public interface IMapTool
    {
        /// <summary>
        /// The id of the map widget whose toolbar the tool is on; the host sets it.
        /// </summary>
        string MapWidgetId { get; set; }

        void OnActivated();

        void OnDeactivated();

        bool CanConfigure { get; }

        bool Configure(Window owner);
    }

    /// <summary>
    /// A toolbar an add-in map tool shows over the map while the user works with it.
    /// </summary>
    public interface IMapToolbar
    {
        void OnActivated();

        void OnDeactivated();
    }
}

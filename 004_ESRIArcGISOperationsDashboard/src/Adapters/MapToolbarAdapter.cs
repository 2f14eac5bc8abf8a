/*
 * Forwards activation and deactivation to the wrapped IMapToolbar and offers the same object as
 * the visual to display.
 */
using ESRI.ArcGIS.OperationsDashboard;
using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard.Adapters
{
    class MapToolbarAdapter : AppCore.Widgets.IMapToolbarAdapter
    {
        private readonly IMapToolbar _toolbar;

        public MapToolbarAdapter(IMapToolbar toolbar)
        {
            _toolbar = toolbar;
        }

        public void Activate()
        {
            _toolbar.OnActivated();
        }

        public void Deactivate()
        {
            _toolbar.OnDeactivated();
        }

        public FrameworkElement Visual
        {
            // The as cast yields null instead of throwing when the toolbar is not a
            // FrameworkElement.
            get { return _toolbar as FrameworkElement; }
        }
    }
}

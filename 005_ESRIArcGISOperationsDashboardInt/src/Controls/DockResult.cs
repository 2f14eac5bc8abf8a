/*
 * Holds a DockPosition together with a SplitContainer, as two settable properties.
 */
namespace ESRI.ArcGIS.OperationsDashboard.Internal.Controls {
    class DockResult {
        public DockPosition Position { get; set; }
        public SplitContainer Container { get; set; }
    }
}

using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{
    /// <summary>
    /// A panel holding a single widget over its whole height.
    /// </summary>
    public partial class FullPagePanelView : UserControl
    {
        public FullPagePanelView()
        {
            InitializeComponent();
        }
    }
}

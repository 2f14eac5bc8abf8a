using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{
    /// <summary>
    /// A panel divided into two equal rows, one widget each.
    /// </summary>
    public partial class HalvesPanelView : UserControl
    {
        public HalvesPanelView()
        {
            InitializeComponent();
        }
    }
}

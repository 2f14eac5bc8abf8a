using ESRI.ArcGIS.OperationsDashboard.Internal.Panels;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{
    /// <summary>
    /// A panel with an upper third consisting of a single widget, and a lower two-thirds consisting
    /// of a tall left widget beside two stacked right widgets.
    /// </summary>
    public partial class TwoThirdsBottomPanelView : UserControl
    {

        /// <summary>
        /// Creates a two-thirds bottom panel instance.
        /// </summary>
        public TwoThirdsBottomPanelView()
        {
            // Loads the layout where the left border spans rows one and two, and the configuration
            // controls that the Configuring state shows across all three rows.
            InitializeComponent();
        }
    }
}

using ESRI.ArcGIS.OperationsDashboard.Internal.Panels;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{
    /// <summary>
    /// A panel with an upper two-thirds consisting of a tall left widget beside two stacked right widgets,
    /// and a lower third consisting of a single widget.
    /// </summary>
    public partial class TwoThirdsTopPanelView : UserControl
    {

        /// <summary>
        /// Creates a two-thirds top panel instance.
        /// </summary>
        public TwoThirdsTopPanelView()
        {
            // Loads the layout where the left border spans rows zero and one and the bottom spans
            // both columns, plus the hidden configuration controls.
            InitializeComponent();
        }
    }
}

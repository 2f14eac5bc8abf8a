using ESRI.ArcGIS.OperationsDashboard.Internal.Panels;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{

    /// <summary>
    /// A panel divided into three rows: a top widget, two side-by-side widgets, and a bottom widget.
    /// </summary>
    public partial class ThirdsPanelView : UserControl
    {

        /// <summary>
        /// Constructs a three-thirds panel instance.
        /// </summary>
        public ThirdsPanelView()
        {
            // Loads the grid of three equal rows and two equal columns, and the collapsed
            // configuration controls that the Configuring visual state reveals.
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class SearchResultsView : UserControl
    {
        public SearchResultsView()
        {
            // Loads the markup defining the Normal and ItemOverviewVisible visual states.
            InitializeComponent();
        }
    }
}

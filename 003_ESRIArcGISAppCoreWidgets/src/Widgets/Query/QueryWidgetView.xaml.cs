/*
 * Code-behind for the query widget's XAML view; it only loads the markup.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    internal partial class QueryWidgetView : UserControl
    {
        public QueryWidgetView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    internal partial class QueryResultsView : IComponentConnector
    {
        /// <summary>
        /// Builds the XAML-declared content; needed before the view is used.
        /// </summary>
        public QueryResultsView()
        {
            InitializeComponent();
        }
    }
}

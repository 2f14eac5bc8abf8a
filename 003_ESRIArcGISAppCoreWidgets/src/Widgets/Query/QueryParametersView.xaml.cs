using System.Windows.Controls;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    internal partial class QueryParametersView : IComponentConnector
    {
        /// <summary>
        /// Builds the XAML-declared layout; must run before the view is displayed.
        /// </summary>
        public QueryParametersView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    /// <summary>
    /// One input of a query: its prompt and the value typed or picked from the field's coded values.
    /// </summary>
    internal partial class QueryParameterView : UserControl
    {
        public QueryParameterView()
        {
            InitializeComponent();
        }
    }
}

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    /// <summary>
    /// Interaction logic for QueryParameterView.xaml: one input parameter's prompt and value.
    /// </summary>
    internal partial class QueryParameterView
    {
        public QueryParameterView()
        {
            InitializeComponent();
        }
    }
}

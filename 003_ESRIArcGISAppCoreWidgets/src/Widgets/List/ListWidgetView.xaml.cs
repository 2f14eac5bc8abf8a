namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List
{
    internal partial class ListWidgetView
    {
        public ListWidgetView()
        {
            InitializeComponent();
        }
    }
}

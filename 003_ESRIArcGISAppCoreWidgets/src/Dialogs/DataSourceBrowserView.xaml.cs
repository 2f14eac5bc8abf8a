namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for DataSourceBrowserView.xaml
    /// </summary>
    internal partial class DataSourceBrowserView
    {
        public DataSourceBrowserView()
        {
            InitializeComponent();
        }
    }
}

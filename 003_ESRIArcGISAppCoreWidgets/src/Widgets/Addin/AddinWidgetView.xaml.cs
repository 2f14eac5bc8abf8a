namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    /// <summary>
    /// Interaction logic for AddinWidgetView.xaml: hosts the add-in's page in the widget's web
    /// control.
    /// </summary>
    internal partial class AddinWidgetView
    {
        public AddinWidgetView()
        {
            InitializeComponent();
        }
    }
}

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Interaction logic for AddinsHostView.xaml
    /// </summary>
    internal partial class AddinsHostView
    {
        public AddinsHostView()
        {
            InitializeComponent();
        }
    }
}

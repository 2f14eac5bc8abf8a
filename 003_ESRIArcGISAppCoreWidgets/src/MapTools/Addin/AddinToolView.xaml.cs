namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class AddinToolView : UserControl
    {
        public AddinToolView()
        {
            InitializeComponent();
        }

        // The button shows the add-in's own toolbar over the map.
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            ((AddinToolViewModel)DataContext).ActivateToolBar();
        }
    }
}

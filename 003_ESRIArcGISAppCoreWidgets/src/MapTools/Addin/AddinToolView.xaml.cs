namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class AddinToolView : UserControl
    {
        public AddinToolView()
        {
            // Loads the XAML; its button activates the add-in's toolbar.
            InitializeComponent();
        }

        // The button shows the add-in's own toolbar over the map.
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            ((AddinToolViewModel)DataContext).ActivateToolBar();
        }
    }
}

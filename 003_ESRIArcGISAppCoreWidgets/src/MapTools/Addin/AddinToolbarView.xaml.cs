/*
 * Its only handler passes the close button's click to Cancel on the AddinToolbarViewModel held in
 * DataContext.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class AddinToolbarView : UserControl
    {
        public AddinToolbarView()
        {
            InitializeComponent();
        }

        // Closing gives the map its own toolbar back.
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ((AddinToolbarViewModel)DataContext).Cancel();
        }
    }
}

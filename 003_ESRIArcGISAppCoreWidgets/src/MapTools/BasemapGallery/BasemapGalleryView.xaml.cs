namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.BasemapGallery
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for BasemapGalleryView.xaml
  /// </summary>
  [SuppressMessage("Microsoft.System.Windows.Controls", "CS2001:AssemblyReferencesShouldMatchNamespaces", Justification = "Specific controls used for common scenarios.")]
  internal partial class BasemapGalleryView : UserControl
  {
    public BasemapGalleryView()
    {
      // Builds BasemapPopup and BasemapListBox from the XAML; both fields stay null until this
      // runs.
      InitializeComponent();
    }

    // Choosing a basemap in the list applies it to the map.
    private void BasemapListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var basemap = BasemapListBox.SelectedItem as ESRI.ArcGIS.Client.Portal.ArcGISPortalItem;
      if (basemap != null)
        ((BasemapGalleryViewModel)DataContext).SetBasemap(basemap);
    }
  }
}

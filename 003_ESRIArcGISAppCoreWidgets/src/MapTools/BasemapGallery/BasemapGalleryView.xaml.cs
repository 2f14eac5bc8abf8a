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
  }
}

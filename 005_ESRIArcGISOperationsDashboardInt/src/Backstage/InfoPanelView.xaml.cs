namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for InfoPanelView.xaml
  /// </summary>
  public partial class InfoPanelView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the InfoPanelView class.
    /// </summary>
    public InfoPanelView()
    {
      // Builds the XAML-defined layout; named elements are null until this runs.
      InitializeComponent();
    }
  }
}

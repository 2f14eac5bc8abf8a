namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for BackstageView.xaml
  /// </summary>
  public partial class BackstageView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the BackstageView class.
    /// </summary>
    public BackstageView()
    {
      // Builds the XAML-defined layout; named elements are null until this runs.
      this.InitializeComponent();
    }

    /// <summary>
    /// Returns to the open operation view, or to the start screen.
    /// </summary>
    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
      ((BackstageViewModel)DataContext).Back();
    }
  }
}

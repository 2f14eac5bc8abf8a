/*
 * Code-behind for the pie chart settings window; it loads the XAML and sends help clicks to the
 * view model.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart.Config
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for PieChartDialogView.xaml
  /// </summary>
  internal partial class PieChartDialogView : Window
  {
    public PieChartDialogView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// DataContext must already hold a PieChartDialogViewModel, or this cast throws.
    /// </summary>
    private void HelpButton_Click(object sender, RoutedEventArgs e)
    {
      ((PieChartDialogViewModel)DataContext).ShowHelp();
    }
  }
}

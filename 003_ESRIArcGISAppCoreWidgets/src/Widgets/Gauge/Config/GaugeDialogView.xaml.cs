using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Config
{
  /// <summary>
  /// Interaction logic for the Gauge configuration dialog view
  /// </summary>
  internal partial class GaugeDialogView : Window
  {
    
    /// <summary>
    /// Contructor for the Gauge dialog view class.
    /// </summary>
    public GaugeDialogView()
    {
      // Builds controls declared in the XAML; named elements are null until it runs.
      InitializeComponent();
    }
  }
}

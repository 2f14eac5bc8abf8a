namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom
{
  /// <summary>Interaction logic for CustomWidgetView.xaml</summary>
  internal partial class CustomWidgetView
  {
    public CustomWidgetView()
    {
      // Loads CustomWidgetView.xaml, which shows the add-in's own visual.
      InitializeComponent();
    }
  }
}

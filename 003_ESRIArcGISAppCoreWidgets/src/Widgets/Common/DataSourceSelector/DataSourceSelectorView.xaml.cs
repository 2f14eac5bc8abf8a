/*
 * Code-behind for the selector view; its constructor only loads the layout declared in the
 * matching XAML.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
  /// <summary>Interaction logic for DataSourceSelectorView.xaml</summary>
  internal partial class DataSourceSelectorView
  {
    public DataSourceSelectorView()
    {
      InitializeComponent();
    }
  }
}

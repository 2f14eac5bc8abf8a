/*
 * Code-behind for the coordinate display setting control, whose constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
  internal partial class CoordinateDisplaySettingView : UserControl
  {
    public CoordinateDisplaySettingView()
    {
      InitializeComponent();
    }
  }
}

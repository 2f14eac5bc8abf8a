using System.Windows.Controls;
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails
{
    internal partial class FeatureDetailsWidgetView : UserControl
	{
		public FeatureDetailsWidgetView()
		{
			// Loads the XAML; FeatureActionsButton stays null until this runs.
			InitializeComponent();
		}
	}
}

using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
	/// <summary>
	/// Interaction logic for MapWidgetView.xaml
	/// </summary>
	internal partial class MapWidgetView : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout; this class adds no behavior.
		/// </summary>
		public MapWidgetView()
		{
			// Required to initialize variables
			InitializeComponent();
        }
    }
}

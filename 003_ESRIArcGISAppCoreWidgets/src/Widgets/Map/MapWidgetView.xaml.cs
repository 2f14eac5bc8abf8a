using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
	/// <summary>
	/// Interaction logic for MapWidgetView.xaml
	/// </summary>
	internal partial class MapWidgetView : UserControl
	{
		/// <summary>
		/// Loads the XAML layout; once loaded, the map widget loads its web map.
		/// </summary>
		public MapWidgetView()
		{
			// Required to initialize variables
			InitializeComponent();
			Loaded += (sender, e) =>
			{
				var viewModel = DataContext as MapWidgetViewModel;
				if (viewModel != null)
					viewModel.MapLoaded(sender, e);
			};
        }
    }
}

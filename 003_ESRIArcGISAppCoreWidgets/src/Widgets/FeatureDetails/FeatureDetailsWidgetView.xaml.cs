/*
 * Code-behind that forwards the widget's button clicks to the view model held in DataContext,
 * which pages through features and runs feature actions on the current one.
 */
using System.Windows;
using System.Windows.Controls;
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails
{
    /// <summary>
    /// Interaction logic for FeatureDetailsWidgetView.xaml
    /// </summary>
    internal partial class FeatureDetailsWidgetView : UserControl
	{
		public FeatureDetailsWidgetView()
		{
			InitializeComponent();
		}

		private FeatureDetailsWidgetViewModel ViewModel
		{
			// The cast runs on every access, so it throws if DataContext holds any other type.
			get { return (FeatureDetailsWidgetViewModel)DataContext; }
		}

		private void ShowPrevious_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.ShowPrevious();
		}

		private void ShowNext_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.ShowNext();
		}

		// The feature actions open as the button's menu; a picked one runs on the current feature.
		private void FeatureActionsButton_Click(object sender, RoutedEventArgs e)
		{
			// A WPF ContextMenu opens in its own popup and does not inherit DataContext, so the
			// menu's bindings need it set here.
			FeatureActionsButton.ContextMenu.DataContext = DataContext;
			FeatureActionsButton.ContextMenu.PlacementTarget = FeatureActionsButton;
			FeatureActionsButton.ContextMenu.IsOpen = true;
		}

		private void FeatureAction_Click(object sender, RoutedEventArgs e)
		{
			// The clicked menu item's DataContext is the action; `as` leaves null for anything
			// else.
			var action = ((FrameworkElement)e.OriginalSource).DataContext as ESRI.ArcGIS.AppCore.Widgets.FeatureActions.FeatureActionViewModel;
			if (ViewModel.CanExecuteAction(action))
				ViewModel.ExecuteAction(action);
		}
	}
}

/*
 * Code-behind for a chat-history feature entry: the main button calls ClickFeatureAction on the
 * FeatureViewModel DataContext, and each action button calls ExecuteAction on its own
 * ChatFeatureActionViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
	
	internal partial class FeatureView : UserControl
	{
		
		public FeatureView()
		{
			InitializeComponent();
		}

		private void ClickButton_Click(object sender, RoutedEventArgs e)
		{
			((FeatureViewModel)DataContext).ClickFeatureAction();
		}

		private void FeatureActionButton_Click(object sender, RoutedEventArgs e)
		{
			((ChatFeatureActionViewModel)((FrameworkElement)sender).DataContext).ExecuteAction();
		}
	}
}

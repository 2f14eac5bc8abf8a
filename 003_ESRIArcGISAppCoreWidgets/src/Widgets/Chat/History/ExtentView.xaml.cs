/*
 * Code-behind for a chat-history extent entry; its button casts the DataContext to ExtentViewModel
 * and calls ClickedExtent.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
	
	internal partial class ExtentView : UserControl
	{
		
		public ExtentView()
		{
			InitializeComponent();
		}		

		private void ExtentButton_Click(object sender, RoutedEventArgs e)
		{
			((ExtentViewModel)DataContext).ClickedExtent();
		}
	}
}

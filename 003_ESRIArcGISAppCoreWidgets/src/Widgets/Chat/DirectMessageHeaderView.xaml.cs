/*
 * Code-behind for the direct-message header control; its close button casts the DataContext to
 * DirectMessageHeaderViewModel and calls Close.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
	
	internal partial class DirectMessageHeaderView : UserControl
	{
		
		public DirectMessageHeaderView()
		{
			InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			((DirectMessageHeaderViewModel)DataContext).Close();
		}
	}
}

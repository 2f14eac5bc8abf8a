/*
 * Code-behind for the direct-message body control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
	
	internal partial class DirectMessageView : UserControl
	{

		public DirectMessageView()
		{
			InitializeComponent();
		}
	}
}

/*
 * A panel view that only loads its XAML content; any other behaviour comes from its
 * BrowserPanelView base.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
	internal partial class GroupsView : BrowserPanelView
	{
        public GroupsView()
        {
            this.InitializeComponent();
        }
	}
}

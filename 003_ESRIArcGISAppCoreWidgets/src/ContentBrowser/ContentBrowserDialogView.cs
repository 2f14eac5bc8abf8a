using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class ContentBrowserDialogView : Window
	{
        /// <summary>
        /// Constructs the dialog; its visual states slide the item-details pane in and out via
        /// named transforms.
        /// </summary>
        public ContentBrowserDialogView()
        {
            this.InitializeComponent();
        }
	}
}

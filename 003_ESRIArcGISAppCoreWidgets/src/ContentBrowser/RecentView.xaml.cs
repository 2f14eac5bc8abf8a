/*
 * Code-behind for a browser panel view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class RecentView : BrowserPanelView
    {
      
        public RecentView()
        {
            InitializeComponent();
        }
    }
}

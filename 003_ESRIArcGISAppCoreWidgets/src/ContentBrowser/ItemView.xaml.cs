using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// A portal item in a content browser panel's list.
    /// </summary>
    internal partial class ItemView : UserControl
    {
        public ItemView()
        {
            InitializeComponent();
        }
    }
}

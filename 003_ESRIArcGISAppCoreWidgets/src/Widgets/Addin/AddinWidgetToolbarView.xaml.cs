using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    internal partial class AddinWidgetToolbarView : UserControl
    {
        public AddinWidgetToolbarView()
        {
            InitializeComponent();
        }
    }
}

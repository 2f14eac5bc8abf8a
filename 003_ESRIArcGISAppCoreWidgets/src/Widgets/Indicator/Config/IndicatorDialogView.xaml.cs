using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config
{
    internal partial class IndicatorDialogView : Window
    {
        public IndicatorDialogView()
        {
            InitializeComponent();
        }
    }
}

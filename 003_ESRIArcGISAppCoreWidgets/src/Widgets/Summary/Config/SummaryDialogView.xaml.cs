/*
 * Code-behind for the summary widget configuration dialog; it only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Summary.Config
{
    internal partial class SummaryDialogView : IComponentConnector
    {
        public SummaryDialogView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query.Config
{
    internal partial class QueryWidgetDialogView : IComponentConnector
    {
        /// <summary>
        /// Builds the content declared in the XAML; required before the dialog is shown.
        /// </summary>
        public QueryWidgetDialogView()
        {
            InitializeComponent();
        }
    }
}

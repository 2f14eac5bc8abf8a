namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for QueryDefinitionDialogView.xaml
    /// </summary>
    internal partial class QueryDefinitionDialogView
    {
        public QueryDefinitionDialogView()
        {
            InitializeComponent();
        }
    }
}

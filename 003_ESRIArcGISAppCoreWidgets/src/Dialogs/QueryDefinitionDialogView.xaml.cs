using System.Windows;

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

        private QueryDefinitionViewModel QueryDefinition
        {
            get { return ((QueryDefinitionDialogViewModel)DataContext).QueryDefinitionViewModel; }
        }

        // A condition is built on the layer in its own dialog and added once it is complete.
        private void AddPredicate_Click(object sender, RoutedEventArgs e)
        {
            var predicate = new SimplePredicate { FeatureLayer = QueryDefinition.FeatureLayer };
            var dialog = new AddSimplePredicateDialog { DataContext = predicate, Owner = this };
            dialog.AllowParameters = QueryDefinition.AllowParameters;
            if (dialog.ShowDialog() == true && predicate.IsFullyQualified)
                QueryDefinition.RootPredicate.Predicates.Add(predicate);
        }

        private void RemovePredicate_Click(object sender, RoutedEventArgs e)
        {
            var predicate = PredicateList.SelectedItem as Predicate;
            if (predicate != null)
                QueryDefinition.RootPredicate.Predicates.Remove(predicate);
        }
    }
}

using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for QueryDefinitionView.xaml: the query's conditions, shown by the query
    /// definition and layer filter definition dialogs.
    /// </summary>
    internal partial class QueryDefinitionView
    {
        public QueryDefinitionView()
        {
            InitializeComponent();
        }

        private QueryDefinitionViewModel QueryDefinition
        {
            get { return (QueryDefinitionViewModel)DataContext; }
        }

        // A condition is built on the layer in its own dialog and added once it is complete.
        private void AddPredicate_Click(object sender, RoutedEventArgs e)
        {
            var predicate = new SimplePredicate { FeatureLayer = QueryDefinition.FeatureLayer };
            var dialog = new AddSimplePredicateDialog { DataContext = predicate, Owner = Window.GetWindow(this) };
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

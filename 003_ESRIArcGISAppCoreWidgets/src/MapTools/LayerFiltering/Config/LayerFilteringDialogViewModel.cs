/*
 * Holds the dialog's working set of query collections, one per feature layer, and runs the
 * definition dialog to add or edit a query. A new query joins the collection of the layer picked
 * in the definition dialog, which is created on first use; removing a collection's last query
 * removes the collection too. Name rules reach the definition dialog as callbacks that search a
 * layer's current queries, so uniqueness is judged against this dialog's state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.Config
{
    using Util = ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.Util;

    /// <summary>
    /// Configuration dialog of the layer filtering tool: the saved filter queries of each feature
    /// layer. Queries are added, edited and removed on copies; the tool takes them on OK.
    /// </summary>
    internal class LayerFilteringDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// The layers a new query may target; when empty, CanAddQuery is false.
        /// </summary>
        private readonly IList<FeatureLayer> _featureLayers;

        public LayerFilteringDialogViewModel(IList<FeatureLayer> featureLayers, IList<QueryCollectionViewModel> queryCollections)
        {
            _featureLayers = featureLayers;
            // A new ObservableCollection holding the same collection objects. Adding or removing
            // whole collections leaves the caller's list alone, but the QueryCollectionViewModel
            // items themselves are shared.
            QueryCollections = new ObservableCollection<QueryCollectionViewModel>(queryCollections);
        }

        public ObservableCollection<QueryCollectionViewModel> QueryCollections { get; private set; }

        public bool CanAddQuery
        {
            get { return _featureLayers.Count > 0; }
        }

        public void AddQuery()
        {
            // No layer is preselected, and both name callbacks are passed here, while editing
            // passes only IsNameUnique.
            var dialog = new LayerFilterDefinitionDialogViewModel(_featureLayers, null, IsNameUnique, GenerateUniqueName);
            // A null or false result leaves everything unchanged.
            if (DialogManager.ShowDialog(dialog, this) != true)
                return;

            // Matched by reference to the chosen layer. For example, the first query for a layer
            // creates its collection, and a second one joins that same collection.
            var collection = QueryCollections.FirstOrDefault(c => c.FeatureLayer == dialog.SelectedFeatureLayer);
            if (collection == null)
            {
                collection = new QueryCollectionViewModel(dialog.SelectedFeatureLayer);
                QueryCollections.Add(collection);
            }
            collection.Queries.Add(new QueryViewModel(dialog.CreateQuery()));
        }

        public void EditQuery(QueryCollectionViewModel collection, QueryViewModel query)
        {
            // Only the query's own layer is offered, so editing can't move a query to another
            // layer. On OK, the existing query object is updated in place, so no collection
            // changes.
            var dialog = new LayerFilterDefinitionDialogViewModel(new[] { collection.FeatureLayer }, collection.FeatureLayer, query.Query, IsNameUnique);
            if (DialogManager.ShowDialog(dialog, this) == true)
                dialog.UpdateQuery(query.Query);
        }

        public void RemoveQuery(QueryCollectionViewModel collection, QueryViewModel query)
        {
            // Removing the last query, such as from a collection of one, drops the collection too,
            // so no empty collection stays in the list.
            collection.Queries.Remove(query);
            if (collection.Queries.Count == 0)
                QueryCollections.Remove(collection);
        }

        private IEnumerable<string> QueryNames(FeatureLayer featureLayer)
        {
            var collection = QueryCollections.FirstOrDefault(c => c.FeatureLayer == featureLayer);
            // Queries whose Query is null are skipped, so they never block a name.
            return collection == null ? Enumerable.Empty<string>() : collection.Queries.Where(q => q.Query != null).Select(q => q.Query.Name);
        }

        private bool IsNameUnique(FeatureLayer featureLayer, string name)
        {
            // Names clash only within one layer, compared case-insensitively in the current
            // culture. For example, with "Roads" present, "roads" is not unique, but another layer
            // may still use "Roads".
            return !QueryNames(featureLayer).Contains(name, StringComparer.CurrentCultureIgnoreCase);
        }

        private string GenerateUniqueName(FeatureLayer featureLayer, string baseName)
        {
            // Passes this layer's current query names, each used as is, to
            // Util.GenerateUniqueName.
            return Util.GenerateUniqueName(baseName, QueryNames(featureLayer), n => n, true);
        }
    }
}

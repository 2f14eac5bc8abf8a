/*
 * Holds one feature layer's queries and enforces how they can be selected. Only the "all features"
 * entry, or any set of real queries, is selected at one time, and one of them is always selected.
 * Each time a real query is selected or deselected, the selected queries are combined into
 * WhereClause, which the layer filtering tool view model watches to refilter the layer.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering
{
    /// <summary>
    /// View model class of the <see cref="ESRI.ArcGIS.AppCore.Widgets.Models.MapTools.QueryCollection"/> model class.
    /// </summary>
    internal class QueryCollectionViewModel : ViewModel
    {
        #region Fields

        private QueryViewModel _selectedQuery;
        /// <summary>
        /// Guards against re-entry, because the selection changes made by the handler raise
        /// ItemChanged again.
        /// </summary>
        private bool _isUpdatingSelection;
        /// <summary>
        /// Set only by the selection handler; null means no filter.
        /// </summary>
        private string _whereClause;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryCollectionViewModel"/> class.
        /// </summary>
        /// <param name="featureLayer">The feature layer.</param>
        /// <param name="queries">The queries.</param>
        public QueryCollectionViewModel(FeatureLayer featureLayer, params QueryViewModel[] queries)
        {
            FeatureLayer = featureLayer;
            Queries = new ObservableCollectionWithItemNotify<QueryViewModel>(queries);
            Queries.ItemChanged += Queries_ItemChanged;
            Queries.CollectionChanged += Queries_CollectionChanged;
        }
        #endregion
        #region Event Handlers

        private void Queries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-raises adds, removes and resets as a change of the Queries property for anything
            // bound to it.
            NotifyPropertyChanged(() => Queries);
        }

        private void Queries_ItemChanged(object sender, ItemPropertyChangedEventArgs<QueryViewModel> e)
        {
            var targetQueryViewModel = e.Item;
            // Only IsSelected changes drive the selection rules; other item changes are ignored.
            if (!e.Args.PropertyNameIs(() => targetQueryViewModel.IsSelected))
                return;

            if (_isUpdatingSelection)
                return;

            _isUpdatingSelection = true;
            try
            {
                // The "all features" entry cannot be deselected directly; it is selected again,
                // and the nested change is swallowed by the guard, so WhereClause is unchanged.
                if (targetQueryViewModel.Query == null && !targetQueryViewModel.IsSelected)
                {
                    targetQueryViewModel.IsSelected = true;
                    return;
                }

                var allFeaturesViewModel = Queries.FirstOrDefault(q => q.Query == null);
                // Deselecting the last selected real query falls back to "all features" and clears
                // the filter.
                if (!targetQueryViewModel.IsSelected &&
                    !Queries.Any(q => q.IsSelected))
                {
                    allFeaturesViewModel.IsSelected = true;
                    WhereClause = null;
                }
                else
                {
                    // Selecting "all features" deselects every real query.
                    if (targetQueryViewModel.Query == null)
                    {
                        foreach (var queryViewModel in Queries.Where(q => q != targetQueryViewModel))
                            queryViewModel.IsSelected = false;
                        WhereClause = null;
                    }
                    else
                    {
                        // Selecting a real query deselects "all features" first, so the flags are
                        // final before WhereClause changes and listeners read them.
                        if (allFeaturesViewModel.IsSelected)
                            allFeaturesViewModel.IsSelected = false;
                        var builder = new StringBuilder();
                        foreach (var queryViewModel in Queries.Where(q => q.IsSelected && q.Query != null))
                        {
                            // For where clauses "A=1" and "B=2" this gives "(A=1) OR (B=2)"; the
                            // parentheses keep each clause's own operators grouped.
                            if (builder.Length > 0)
                                builder.Append(" OR ");
                            builder.Append("(");
                            builder.Append(queryViewModel.Query.WhereClause);
                            builder.Append(")");
                        }
                        WhereClause = builder.ToString();
                    }
                }
            }
            finally
            {
                _isUpdatingSelection = false;
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the feature layer.
        /// </summary>
        /// <value>The feature layer.</value>
        public FeatureLayer FeatureLayer { get; private set; }

        /// <summary>
        /// Gets the query collection.
        /// </summary>
        /// <value>The query collection.</value>
        public ObservableCollectionWithItemNotify<QueryViewModel> Queries { get; private set; }

        /// <summary>
        /// Gets the selected query.
        /// </summary>
        /// <value>The selected query.</value>
        public QueryViewModel SelectedQuery
        {
            get { return _selectedQuery; }
            set { SetProperty(ref _selectedQuery, value, () => SelectedQuery); }
        }

        public string WhereClause
        {
            get { return _whereClause; }
            private set { SetProperty(ref _whereClause, value, () => WhereClause); }
        }
        #endregion
    }
}

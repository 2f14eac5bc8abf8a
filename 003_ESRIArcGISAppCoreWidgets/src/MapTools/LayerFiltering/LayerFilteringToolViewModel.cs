/*
 * Keeps each configured feature layer's filter in step with the user's query choices in the layer
 * filtering dropdown, and builds one QueryCollectionViewModel per configured layer from the tool's
 * QueryCollections. InitializeQueryCollection rebuilds that list when the view model is created,
 * when the map reports an IsUpdatingMap change and when the tool's configuration changes; it waits
 * for MapWidget.Initialized if no map exists yet. MapWidget_Repaired adds collections for layers
 * that have appeared since, keeping configuration order. A WhereClause change on a collection
 * turns its selected queries into data source filters. The dictionary of recorded Where values is
 * shared by the build, repair, filtering and deactivation paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.Config;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
    /// <summary>
    /// View model class for the <see cref="LayerFilteringTool"/> model class.
    /// </summary>
    internal class LayerFilteringToolViewModel : MapToolViewModel
    {
        #region Fields

        /// <summary>
        /// Keyed by layer reference, holding the Where value each layer had when its collection was
        /// built; its keys also mark which layers' data source filters are cleared on deactivation.
        /// </summary>
        private Dictionary<FeatureLayer, string> _originalWhereClauses;

        private bool _isOpen;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LayerFilteringToolViewModel"/> class.
        /// </summary>
        public LayerFilteringToolViewModel(MapWidgetViewModel mapWidget, LayerFilteringTool tool)
            : base(mapWidget, tool)
        {
            _originalWhereClauses = new Dictionary<FeatureLayer, string>();
            QueryCollections = new ObservableCollectionWithItemNotify<QueryCollectionViewModel>();
            // Can run before the map exists, in which case the build is deferred to
            // MapWidget_Initialized.
            InitializeQueryCollection();

            QueryCollections.ItemChanged += QueryCollections_ItemChanged;
            // A new tool configuration, such as the one Configure writes, rebuilds the whole
            // collection list.
            tool.PropertyChanged += Tool_PropertyChanged;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called when this map tool is activated.
        /// </summary>
        public override void Activate()
        {
            // Both map handlers are attached only while the tool is active and are removed again
            // in Deactivate.
            MapWidget.Repaired += MapWidget_Repaired;
            MapWidget.PropertyChanged += MapWidget_PropertyChanged;
            base.Activate();
        }

        private void MapWidget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to any change of IsUpdatingMap, whether the update starts or ends, by
            // rebuilding every collection.
            if (e.PropertyNameIs(() => MapWidget.IsUpdatingMap))
            {
                InitializeQueryCollection();
            }
        }

        /// <summary>
        /// Called when this map tool is deactivated.
        /// </summary>
        public override void Deactivate()
        {
            MapWidget.PropertyChanged -= MapWidget_PropertyChanged;

            MapWidget.Repaired -= MapWidget_Repaired;
            // Clears the filters this tool placed on its layers' data sources when the tool stops
            // being used.
            RestoreOriginalFeatureLayersWhereClause();

            base.Deactivate();
        }

        private void RestoreOriginalFeatureLayersWhereClause()
        {
            foreach (var originalWhereClause in _originalWhereClauses)
            {
                // Data sources are matched to the recorded layer by reference, not by layer ID.
                var dataSource = MapWidget.DataSources
                    .OfType<FeatureLayerDataSource>()
                    .FirstOrDefault(d => d.FeatureLayer == originalWhereClause.Key);
                if (dataSource != null)
                    dataSource.Filters = null;
            }
            // Emptied so the next build can record each layer again with Add without a duplicate
            // key.
            _originalWhereClauses.Clear();
        }

        private async void QueryCollections_ItemChanged(object sender, ItemPropertyChangedEventArgs<QueryCollectionViewModel> e)
        {
            // Only WhereClause changes matter here; the string itself is not used, because the
            // filters are rebuilt from the selection flags.
            if (e.Args.PropertyNameIs(() => e.Item.WhereClause))
            {
                var featureLayer = e.Item.FeatureLayer;
                var originalWhere = _originalWhereClauses.ContainsKey(featureLayer) ? _originalWhereClauses[featureLayer] : null;

                var filters = new List<Query>();
                // The "all features" entry has a null Query and is excluded, so when only it is
                // selected the filter list is empty and the layer is unfiltered.
                foreach (var queryViewModel in e.Item.Queries.Where(q => q.IsSelected && q.Query != null))
                    filters.Add(queryViewModel.Query);

                var dataSource = MapWidget.DataSources.OfType<FeatureLayerDataSource>().FirstOrDefault(d => d.FeatureLayer == featureLayer);
                // A layer without a registered data source gets a new one, which is used only to
                // compute a where clause for the layer.
                if (dataSource == null)
                {
                    dataSource = new FeatureLayerDataSource(featureLayer) { Filters = filters };
                    // The handler is async void, so the where clause below is applied only after
                    // the server type is known.
                    await dataSource.InitServerType();
                }
                else
                {
                    // With a registered data source, the data source owns the filtering; the
                    // layer's Where is not changed here and the update is announced instead.
                    dataSource.Filters = filters;
                    OperationViewModel.Instance.NotifyDataSourceUpdated(dataSource);
                    return;
                }
                var query = dataSource.ApplyFilters(null, null);
                // With queries A and B selected, the combined filter's where clause is applied; if
                // ApplyFilters returns null, the Where recorded at build time comes back.
                featureLayer.Where = (query != null) ? query.WhereClause : originalWhere;
                featureLayer.Update();
            }
        }

        private void Tool_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var tool = sender as LayerFilteringTool;
            if (!e.PropertyNameIs(() => tool.QueryCollections))
                return;

            InitializeQueryCollection();
        }

        private void InitializeQueryCollection()
        {
            if (MapWidget.Map == null)
            {
                MapWidget.Initialized += MapWidget_Initialized;
                return;
            }

            foreach (var queryCollectionViewModel in QueryCollections)
            {
                // Selecting each "all features" entry before the list is cleared lets the
                // collection and item handlers drop each layer's filter while the old view models
                // are still attached.
                var allFeaturesViewModel = queryCollectionViewModel.Queries.FirstOrDefault(q => q.Query == null);
                allFeaturesViewModel.IsSelected = true;
            }

            RestoreOriginalFeatureLayersWhereClause();
            QueryCollections.Clear();

            // With no configuration the list stays empty once the old state is cleared.
            if (LayerFilterTool.QueryCollections == null)
                return;

            foreach (var queryCollection in LayerFilterTool.QueryCollections)
            {
                // Configured IDs that are not found in the map, or that are not feature layers,
                // are skipped.
                var featureLayer = MapWidget.Map.FindLayer(queryCollection.LayerId) as FeatureLayer;
                if (featureLayer != null)
                {
                    _originalWhereClauses.Add(featureLayer, featureLayer.Where);
                    var queryCollectionViewModel = new QueryCollectionViewModel(featureLayer, queryCollection.Queries.Select(q => new QueryViewModel(q)).ToArray());
                    var allFeaturesViewModel = new QueryViewModel();
                    // The "all features" entry always sits at index 0 and starts selected, so a
                    // new collection applies no filter.
                    queryCollectionViewModel.Queries.Insert(0, allFeaturesViewModel);

                    allFeaturesViewModel.IsSelected = true;
                    QueryCollections.Add(queryCollectionViewModel);
                }
            }
        }

        private void MapWidget_Repaired(object sender, EventArgs eventArgs)
        {
            if (LayerFilterTool.QueryCollections == null)
                return;

            // With configuration [A, B, C] and existing collections [A, C]: A sets the index to 1,
            // B (now in the map) is inserted at 1 and the index becomes 2, C sets it to 3, giving
            // [A, B, C].
            var insertIndex = 0;
            foreach (var queryCollection in LayerFilterTool.QueryCollections)
            {
                var targetCollection = QueryCollections.FirstOrDefault(q => q.FeatureLayer.ID == queryCollection.LayerId);
                if (targetCollection != null)
                    insertIndex = QueryCollections.IndexOf(targetCollection) + 1;
                else
                {
                    var featureLayer = MapWidget.Map.FindLayer(queryCollection.LayerId) as FeatureLayer;
                    if (featureLayer != null)
                    {
                        _originalWhereClauses.Add(featureLayer, featureLayer.Where);
                        var queryCollectionViewModel = new QueryCollectionViewModel(featureLayer, queryCollection.Queries.Select(q => new QueryViewModel(q)).ToArray());
                        var allFeaturesViewModel = new QueryViewModel();
                        queryCollectionViewModel.Queries.Insert(0, allFeaturesViewModel);

                        allFeaturesViewModel.IsSelected = true;
                        QueryCollections.Insert(insertIndex, queryCollectionViewModel);
                        insertIndex++;
                    }
                }
            }
        }

        private void MapWidget_Initialized(object sender, EventArgs e)
        {
            // Unsubscribed first so the deferred build runs once per Initialized event.
            MapWidget.Initialized -= MapWidget_Initialized;
            InitializeQueryCollection();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the model class as <see cref="LayerFilteringTool"/>.
        /// </summary>
        /// <value>The layer filter tool.</value>
        public LayerFilteringTool LayerFilterTool
        {
            get { return Tool as LayerFilteringTool; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="MapToolViewModel"/> can configure.
        /// </summary>
        /// <value><c>true</c> if this instance can configure; otherwise, <c>false</c>.</value>
        public override bool CanConfigure
        {
            get { return true; }
        }

        /// <summary>
        /// Configures this map tool.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns><c>true</c> if the data is accepted, otherwise <c>false</c>.</returns>
        public override bool Configure(ViewModel owner)
        {
            // Only feature layers with a non-empty Url are offered, in reverse of the map's layer
            // order.
            var featureLayers = MapWidget.Layers.OfType<FeatureLayer>().Where(f => !string.IsNullOrEmpty(f.Url)).Reverse().ToList();

            var collections = new List<QueryCollectionViewModel>();
            foreach (var queryCollectionViewModel in QueryCollections)
            {
                // The "all features" entries are left out and the queries are cloned, so edits in
                // the dialog do not touch the live view models.
                var queries = queryCollectionViewModel.Queries.Where(q => q.Query != null)
                    .Select(q => q.Clone())
                    .ToArray();
                var collection = new QueryCollectionViewModel(queryCollectionViewModel.FeatureLayer, queries);
                collections.Add(collection);
            }

            var configViewModel = new LayerFilteringDialogViewModel(featureLayers, collections);
            // A cancelled or closed dialog leaves the tool's configuration unchanged.
            if (DialogManager.ShowDialog(configViewModel, owner) != true)
                return false;

            // Writing this back is what triggers Tool_PropertyChanged and a rebuild of every
            // collection.
            LayerFilterTool.QueryCollections = configViewModel.QueryCollections.Select(qc => new QueryCollection
            {
                LayerId = qc.FeatureLayer.ID,
                Queries = qc.Queries.Select(i => i.Query).ToArray()
            }).ToArray();
            return true;
        }

        /// <summary>
        /// Gets the feature layer queries collection which is generated from Map.Layers and the layer filter tool configuration.
        /// </summary>
        /// <value>The feature layer queries collection.</value>
        public ObservableCollectionWithItemNotify<QueryCollectionViewModel> QueryCollections { get; private set; }

        /// <summary>
        /// Gets or sets a value which indicates whether the layer filter tool dropdown is open.
        /// </summary>
        /// <value><c>true</c> if the drop down is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get { return _isOpen; }
            set { SetProperty(ref _isOpen, value, () => IsOpen); }
        }
        #endregion
    }
}

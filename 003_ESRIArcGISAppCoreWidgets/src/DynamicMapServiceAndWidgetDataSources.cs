using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    [DataContract(Name = "dynamicMapServiceDataSource")]
    class DynamicMapServiceDataSource : FeatureLayerDataSource
    {
        public DynamicMapServiceDataSource()
        {
            Type = DataSourceType.DynamicMapServiceLayer;
        }

        // A sublayer source of the map widget's dynamic service, kept under the given id.
        internal DynamicMapServiceDataSource(string name, FeatureLayer featureLayer, WebMapLayer webmapLayer, Widgets.Map.MapWidgetViewModel mapWidget, string id)
            : this()
        {
            Name = name;
            FeatureLayer = featureLayer;
            WebmapLayer = webmapLayer;
            MapId = mapWidget.Widget.Id;
            Id = id;
        }

        // The map's layers of the same service.
        internal IList<Layer> Layers { get; set; }

        internal void AddGroups(List<string> groups)
        {
            if (groups == null)
                return;
            if (Groups == null)
                Groups = new List<string>();
            Groups.AddRange(groups);
        }

        // A sublayer whose layer has no service description yet takes its parent layer's.
        internal void PopulateSubLayer(FeatureLayer parentLayer)
        {
            if (FeatureLayer != null && FeatureLayer.LayerInfo == null && parentLayer != null)
                FeatureLayer.LayerInfo = parentLayer.LayerInfo;
        }

        /// <summary>
        /// Sublayer id in the DynamicMapService
        /// </summary>
        [DataMember(Name = "subLayerId")]
        public int SubLayerId { get; set; }

        internal async Task Initialize(ArcGISDynamicMapServiceLayer dynamicLayer, WebMapLayer webmapLayer)
        {
            FeatureService service = await FeatureService.GetServiceInfo(dynamicLayer.Url);
            // Services that cannot be read or are older than 10.1 leave the source uninitialised
            // without marking it broken.
            if (service == null || service.Version < 10.1)
                return;

            var serviceDescription = service.Layers.FirstOrDefault(IsSubLayer);
            if (serviceDescription == null)
            {
                // The service no longer has a layer with this id, so the source is flagged broken
                // rather than left uninitialised.
                IsBroken = true;
                return;
            }

            var groupNames = FindGroupNames(service, SubLayerId);
            // A sublayer that sits in no group gets null Groups, not an empty list.
            Groups = groupNames.Count > 0 ? groupNames : null;

            ServiceName = service.Title;

            FeatureLayer = new FeatureLayer { DisplayName = serviceDescription.Name, Url = FeatureService.BuildSublayerUrl(service.Url, serviceDescription.Id) };
            await FeatureLayer.InitializeLayer(false);

            // The base Initialize runs only after the sublayer layer has finished its own
            // initialisation.
            await Initialize(FeatureLayer, webmapLayer, serviceDescription.Id);
        }

        /// <summary>
        /// Service name
        /// </summary>
        public string ServiceName { get; set; }

        public List<string> Groups { get; set; }

        /// <summary>
        /// Depth-first search over group layers. parentGroup is a path stack: a group name is
        /// pushed before descending and popped if the target is not under it. On success it holds
        /// the names from outer to inner. For example, group "A" holding group "B", which holds
        /// sublayer 5, gives ["A", "B"]. If nothing is found, every push has been popped, so the
        /// list comes back empty.
        /// </summary>
        private List<string> FindGroupNames(FeatureService service, int sublayerId)
        {
            var parentGroup = new List<string>();

            foreach (var svcLayer in service.Layers)
            {
                if (svcLayer.SubLayerIds != null && svcLayer.SubLayerIds.Length > 0)
                {
                    parentGroup.Add(svcLayer.Name);
                    if (FindGroupNames(service, svcLayer, parentGroup, sublayerId))
                        return parentGroup;
                    parentGroup.Remove(svcLayer.Name);
                }
            }

            return parentGroup;
        }

        private bool FindGroupNames(FeatureService service, FeatureLayerDescription slayer, List<string> parentGroup, int sublayerId)
        {
            foreach (int subid in slayer.SubLayerIds)
            {
                // The match is checked before descending, so a direct child ends the search
                // without a deeper push.
                if (subid == sublayerId)
                    return true;

                // Looks the child up by position, so this relies on each layer id equalling its
                // index in service.Layers.
                FeatureLayerDescription child = service.Layers[subid];
                if (child.SubLayerIds != null && child.SubLayerIds.Length > 0)
                {
                    parentGroup.Add(child.Name);
                    if (FindGroupNames(service, child, parentGroup, sublayerId))
                        return true;
                    parentGroup.Remove(child.Name);
                }
            }
            return false;
        }

        private bool IsSubLayer(FeatureLayerDescription layer)
        {
            return layer.Id == SubLayerId;
        }
    }

    [DataContract(Name = "widgetDataSource")]
    internal class WidgetDataSource : DataSource
    {
        public WidgetDataSource()
        {
            Type = DataSourceType.Widget;
        }

        /// <summary>
        /// The widget the data source is based on.
        /// </summary>
        public Models.Widget Widget { get; set; }

        /// <summary>
        /// Data that the widget has returned.
        /// </summary>
        public IList<Graphic> Data { get; set; }

        /// <summary>
        /// The widget super small thumbnail image which is used with the legend view mode.
        /// </summary>
        public System.Windows.Media.ImageSource ThumbnailImage { get; set; }

        /// <summary>
        /// Indicates whether the data source is able to return proper names for elements it returns. 
        /// </summary>
        /// <remarks>Overriden to return <code>true</code>.</remarks>
        public override bool SupportsDisplayName
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the name for an element.
        /// </summary>
        /// <param name="displayField">The field name to retrieve value from, in case the Data source only has a single element. </param>
        /// <returns>The display name for the widget.</returns>
        public override string GetWidgetDisplayName(string displayField)
        {
            // Without a display field the result is null, even when there is no data.
            if (string.IsNullOrEmpty(displayField))
                return null;

            string name;
            // Zero features give the "no features" text. One feature gives its field value, or
            // generic single-feature text if that value is null. More features give the count
            // text, e.g. 3.
            if (Data == null || Data.Count < 1)
                name = Resources.Localization.StringResources.NoFeatures;
            else if (Data.Count == 1)
            {
                object val = null;
                if (!string.IsNullOrEmpty(displayField))
                {
                    // The field metadata is used when known; otherwise the raw attribute name is
                    // read.
                    FieldInfo fieldInfo = FindFieldInfo(displayField);
                    if (fieldInfo != null)
                        val = Data[0].GetValue(this, fieldInfo);
                    else
                        val = Data[0].GetValue(this, displayField, null);
                }

                if (val == null)
                    name = Resources.Localization.StringResources.QueryResultsSingleFeature;
                else
                    name = val.ToString();
            }
            else
                name = string.Format(Resources.Localization.StringResources.QueryResultsMultipleFeaturesFormat, Data.Count);

            return name;
        }

        /// <summary>
        /// Execute the given query on the contained features. 
        /// </summary>
        /// <returns>A task that can be used to wait for the operation to be done.</returns>
        /// <param name="query">Trame query.</param>
        /// <remarks>If the data source is not initialized then it will initialize it implicitly before executing the query.</remarks>
        public override async Task<QueryResult> ExecuteQuery(Query query = null)
        {
            // Every query repairs the source first. A failure is reported as a cancelled result
            // here rather than thrown.
            bool gotLayers = await Repair();
            if (!gotLayers)
            {
                // There are still no layer
                return new QueryResult { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            // Without a sort field the Data list itself is returned, not a copy.
            if (query == null || string.IsNullOrEmpty(query.SortField) || Data == null)
                return new QueryResult { Features = Data };

            var features = query.SortOrder == SortOrder.Ascending
                ? Data.OrderBy(feature => ((IDictionary<string, Object>) feature.Attributes)[query.SortField])
                : Data.OrderByDescending(feature => ((IDictionary<string, Object>) feature.Attributes)[query.SortField]);

            // Sorting builds a new list and leaves Data in its original order.
            return new QueryResult { Features = new List<Graphic>(features) };
        }

        /// <summary>
        /// Execute the given statistic on the subset defined by the query on the contained features. 
        /// </summary>
        /// <param name="statistic">Statistics to compute.</param>
        /// <param name="query">Trame query.</param>
        /// <returns>A task that can be used to wait for the operation to be done, containing the statistic result.</returns>
        /// <remarks>If the data source is not initialized then it will initialize it implicitly before executing the query.</remarks>
        public override async Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
        {
            bool gotLayers = await Repair();
            if (!gotLayers)
            {
                // There are still no layer
                return new QueryResult { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }
            Graphic resultGraphic = ExecuteQueryStatistic(statistic, Data, query);
            // Features is null when the statistic yields no graphic.
            return new QueryResult { Features = resultGraphic != null ? new List<Graphic>{resultGraphic} : null };
        }

        /// <summary>
        /// Unlike the other query methods, this overload throws when repair fails.
        /// </summary>
        public override async Task<Client.Tasks.FeatureSet> ExecuteQuery(Client.Tasks.Query clientQuery, CancellationToken cancelToken)
        {
            bool gotLayers = await Repair();
            if (!gotLayers)
            {
                // There are still no layer
                throw new InvalidOperationException("The data source is not able to access its services.");
            }

            if (Data == null || Data.Count == 0)
                return new Client.Tasks.FeatureSet();

            if (clientQuery == null)
                return new Client.Tasks.FeatureSet(Data);

            // The query is limited to the object ids of the widget's features. This changes the
            // caller's clientQuery.
            int[] oids = Data.Select(gr => Convert.ToInt32(((IDictionary<string, Object>) gr.Attributes)[ObjectIdField])).ToArray();
            // With no ids requested, all the widget's features are queried. Otherwise the request
            // is narrowed to ids the widget holds, e.g. {1, 2, 9} with data {1, 2, 3} gives {1,
            // 2}.
            if (clientQuery.ObjectIDs == null || clientQuery.ObjectIDs.Length == 0)
                clientQuery.ObjectIDs = oids;
            else
            {
                if (oids.Length > 0)
                    clientQuery.ObjectIDs = clientQuery.ObjectIDs.Intersect(oids).ToArray();
            }

            return await base.ExecuteQuery(clientQuery, cancelToken);
        }

    }
}

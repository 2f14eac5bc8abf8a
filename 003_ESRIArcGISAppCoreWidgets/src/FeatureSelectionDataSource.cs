/*
 * Exposes the features currently selected on a parent data source's layer as a data source of its
 * own, serialized by data contract with only the parent's id. Each query path first awaits Repair
 * and stops if it returns false, then reads SelectedGraphics from the parent's FeatureLayer cast
 * to GraphicsLayer. The simple query returns those graphics as they are or sorted. The statistic
 * query hands them to a helper overload, and the client-query path narrows the requested object
 * IDs to the selection before calling the base class. The display name summarizes the selection by
 * its count.
 */
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    [DataContract(Name = "featureSelectionDataSource")]
    internal class FeatureSelectionDataSource : DataSource
    {
        /// <summary>
        /// Marks the source as the Selection type and loads a fixed thumbnail from the assembly's
        /// embedded resources through a relative pack URI.
        /// </summary>
        public FeatureSelectionDataSource()
        {
            Type = DataSourceType.Selection;
            ThumbnailImage = new BitmapImage(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/DataSourceSelected.png", UriKind.Relative));
        }

        /// <summary>
        /// Only this id is persisted to link back to the parent; the thumbnail has no DataMember
        /// attribute, so the data contract serializer leaves it out.
        /// </summary>
        [DataMember(Name = "parentDataSourceId")]
        public string ParentDataSourceId { get; set; }

        public System.Windows.Media.ImageSource ThumbnailImage { get; set; }

        #region DataSource members

        public override bool SupportsDisplayName
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns null when no field is named; otherwise the name depends on the selection count.
        /// No features gives the no-features text, one gives that feature's field value, and more
        /// gives a formatted count, e.g. 3 selected features produce the multiple-features format
        /// filled with 3.
        /// </summary>
        public override string GetWidgetDisplayName(string displayField)
        {
            if (string.IsNullOrEmpty(displayField))
            {
                return null;
            }

            string displayName;
            // The cast requires the parent's layer to be a GraphicsLayer, since SelectedGraphics
            // is read from it.
            var selectedFeature = ((GraphicsLayer)ParentDataSource.FeatureLayer).SelectedGraphics.ToList();
            if (selectedFeature.Count < 1)
            {
                displayName = Resources.Localization.StringResources.NoFeatures;
            }
            else if (selectedFeature.Count == 1)
            {
                object displayNameFieldValue = null;
                if (!string.IsNullOrEmpty(displayField))
                {
                    // A matching FieldInfo is used for the lookup when one is found; otherwise the
                    // value is read by the raw field name.
                    FieldInfo fieldInfo = FindFieldInfo(displayField);
                    if (fieldInfo != null)
                    {
                        displayNameFieldValue = selectedFeature[0].GetValue(this, fieldInfo);
                    }
                    else
                    {
                        displayNameFieldValue = selectedFeature[0].GetValue(this, displayField, null);
                    }
                }
                // A missing value falls back to the generic single-feature text rather than an
                // empty name.
                if (displayNameFieldValue == null)
                {
                    displayName = Resources.Localization.StringResources.QueryResultsSingleFeature;
                }
                else
                {
                    displayName = displayNameFieldValue.ToString();
                }
            }
            else
            {
                displayName = string.Format(Resources.Localization.StringResources.QueryResultsMultipleFeaturesFormat, selectedFeature.Count);
            }

            return displayName;
        }

        /// <summary>
        /// Without a sort field the selection is copied in layer order; otherwise it is ordered by
        /// the attribute under that field, ascending or descending. A failed Repair is reported
        /// through a canceled result carrying an error rather than thrown.
        /// </summary>
        public override async Task<QueryResult> ExecuteQuery(Query query = null)
        {
            bool success = await Repair();
            if (!success)
            {
                return new QueryResult()
                {
                    Canceled = true,
                    Error = new InvalidOperationException("The data source is not able to access its services.")
                };
            }

            // get the selected features from the Layer
            IEnumerable<Graphic> selectedFeatures = ((GraphicsLayer)ParentDataSource.FeatureLayer).SelectedGraphics;

            if (query == null || string.IsNullOrEmpty(query.SortField))
            {
                return new QueryResult()
                {
                    Features = new List<Graphic>(selectedFeatures)
                };
            }
            else
            {
                var sortedFeatures = (query.SortOrder == SortOrder.Ascending) ?
                    selectedFeatures.OrderBy(feature => feature.Attributes[query.SortField]) :
                    selectedFeatures.OrderByDescending(feature => feature.Attributes[query.SortField]);

                return new QueryResult()
                {
                    Features = new List<Graphic>(sortedFeatures)
                };
            }
        }

        public override async Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
        {
            bool success = await Repair();
            if (!success)
            {
                return new QueryResult()
                {
                    Canceled = true,
                    Error = new InvalidOperationException("The data source is not able to access its services.")
                };
            }

            // The helper yields a single graphic or null; null gives a result whose Features is
            // null, not an empty list.
            var result = ExecuteQueryStatistic(statistic, ((GraphicsLayer)ParentDataSource.FeatureLayer).SelectedGraphics, query);
            return new QueryResult
            {
                Features = (result == null) ? null : new List<Graphic> { result }
            };
        }

        #region NEW in 10.3 - for TabularResult

        /// <summary>
        /// Unlike the other query methods, this one throws when Repair fails instead of returning a
        /// canceled result.
        /// </summary>
        public override async Task<FeatureSet> ExecuteQuery(ESRI.ArcGIS.Client.Tasks.Query clientQuery, System.Threading.CancellationToken cancelToken)
        {
            bool success = await Repair();
            if (!success)
            {
                throw new InvalidOperationException("The data source is not able to access its services.");
            }

            IEnumerable<Graphic> selectedFeatures = ((GraphicsLayer)ParentDataSource.FeatureLayer).SelectedGraphics;
            // An empty selection short-circuits to an empty FeatureSet, so the base query is never
            // run without IDs.
            if (selectedFeatures == null || selectedFeatures.Count() <= 0)
            {
                return new FeatureSet();
            }

            if (clientQuery == null)
            {
                return new FeatureSet(selectedFeatures);
            }

            // Make sure the ObjectIDs being searched for are also part of the selection.
            if (ParentDataSource is FeatureLayerDataSource)
                clientQuery.OutSpatialReference = ((FeatureLayerDataSource)ParentDataSource).GetMapWidgetSpatialReference();//Set OutSpatialReference to widget's SpatialReference
            // Object IDs come from each selected graphic's ObjectIdField attribute converted to
            // int; they bound what the base query may return.
            int[] selectedObjectIds = selectedFeatures.Select(pl => Convert.ToInt32(pl.Attributes[this.ObjectIdField])).ToArray();
            if (clientQuery.ObjectIDs != null && clientQuery.ObjectIDs.Length > 0)
            {
                if (selectedObjectIds.Length > 0)
                {
                    // A requested ID list is narrowed to IDs that are also selected, so a query
                    // can never reach features outside the selection. If nothing overlaps, an
                    // empty FeatureSet is returned.
                    clientQuery.ObjectIDs = clientQuery.ObjectIDs.Intersect(selectedObjectIds).ToArray();
                    if (clientQuery.ObjectIDs.Length == 0)
                    {
                        return new FeatureSet();
                    }
                }
            }
            else
            {
                // With no requested IDs, the query is limited to the whole selection, e.g.
                // selected IDs 4, 7 and 9 become the query's ObjectIDs.
                clientQuery.ObjectIDs = selectedObjectIds;
            }

            // The narrowed query then runs through the base implementation, with the cancellation
            // token passed on.
            return await base.ExecuteQuery(clientQuery, cancelToken);
        }

        #endregion NEW in 10.3

        #endregion DataSource members
    }
}

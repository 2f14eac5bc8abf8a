/*
 * Provides query access to a feature service given by a URL, with the URL, portal item id and
 * filter serialized through the data contract. Initialize builds and initializes a FeatureLayer
 * from the URL and, when a portal item is available, takes the layer name and popup info from it.
 * Repair runs only when the source is flagged broken, and either re-initializes or checks that the
 * server still answers. The filtered and statistic queries repair first, then look up a server
 * type used to format date parameters, and pass the built filter string to the base class query
 * helpers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    [DataContract(Name = "featureServiceDataSource")]
    internal class FeatureServiceDataSource : DataSource
    {
        /// <summary>
        /// Set only when Initialize receives a portal item; otherwise it stays null.
        /// </summary>
        ESRI.ArcGIS.Client.WebMap.PopupInfo _popupInfo;
        /// <summary>
        /// Becomes true once the server type lookup succeeds or the layer has no date field, after
        /// which InitServerType makes no further request.
        /// </summary>
        bool _dateFormatInitialized = false;
        /// <summary>
        /// Stays null while the filter has no date parameter, and is passed to GetFilter in that
        /// state.
        /// </summary>
        string _serverType;
        /// <summary>
        /// Stays false until Initialize runs with a non-empty URL, so a source that never had a URL
        /// cannot repair.
        /// </summary>
        bool _canSelfRepair = false;
        public FeatureServiceDataSource()
        {
            this.Type = DataSourceType.FeatureService;
        }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "serviceItemId")]
        public string ServiceItemId { get; set; }

        [DataMember(Name = "filter")]
        public ESRI.ArcGIS.AppCore.Widgets.Models.Query Filter { get; set; }

        public override ESRI.ArcGIS.Client.WebMap.PopupInfo PopupInfo
        {
            get { return this._popupInfo; }
        }

        public override bool CanSelfRepair
        {
            get
            {
                return this._canSelfRepair;
            }
        }

        /// <summary>
        /// Returns true at once when not broken. When no layer exists yet, it runs the full
        /// Initialize; otherwise it only checks that the service info request returns something and
        /// clears IsBroken, keeping the existing layer.
        /// </summary>
        public override async Task<bool> Repair()
        {
            if (this.IsBroken)
            {
                if (this.CanSelfRepair)
                {
                    if (this.FeatureLayer == null)
                    {
                        return await this.Initialize();
                    }
                    else
                    {
                        var service = await FeatureService.GetServiceInfo(FeatureService.GetServerUrl(this.FeatureLayer.Url));
                        if (service == null)
                            return false;
                        this.IsBroken = false;
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
                return true;
        }

        public override async Task<QueryResult> ExecuteQuery(Query queryIn = null)
        {
            var success = await this.Repair();
            if (!success)
            {
                return new QueryResult() {Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.")};
            }

            // This must follow Repair, because InitServerType reads FeatureLayer.LayerInfo when
            // the filter has a date parameter.
            bool initSucceeded = await this.InitServerType();
            if (!initSucceeded)
            {
                // Marking the source broken routes the next query back through Repair.
                this.IsBroken = true;
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            string filter = DataSource.GetFilter(this.Filter, this._serverType);

            return await ExecuteFeatureLayerQuery(null, queryIn, filter);
        }
        
        public override async Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query queryIn)
        {
            var success = await this.Repair();
            if (!success)
            {
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            bool initSucceeded = await this.InitServerType();
            if (!initSucceeded)
            {
                this.IsBroken = true;
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            string filter = DataSource.GetFilter(this.Filter, this._serverType);

            return await ExecuteFeatureLayerQueryStatistic(statistic, queryIn, filter);
        }
        
        public override async Task<QueryResult> ExecuteQueryObjectIDs(int[] objectIDs, Query queryIn)
        {
            // Unlike the other queries, this one does not call Repair: a broken but repairable
            // source goes straight to the query.
            if (this.IsBroken && !this.CanSelfRepair)
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            return await ExecuteFeatureLayerQueryObjectIDs(null, objectIDs, queryIn);
        }

        private bool FilterHasDateParameter
        {
            get 
            {
                if (this.Filter != null)
                {
                    return (from parameter in this.Filter.Parameters where parameter is DateQueryParameter select parameter).Count() > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true without a network call when no date parameter is present or the format is
        /// already known.
        /// </summary>
        private async Task<bool> InitServerType()
        {
            if (!this.FilterHasDateParameter)
                return true;

            if (this._dateFormatInitialized)
                return true;
            
            // Only the first Date field is used for the lookup.
            ESRI.ArcGIS.Client.Field field = (from f in this.FeatureLayer.LayerInfo.Fields where f.Type == Field.FieldType.Date select f).FirstOrDefault();
            if (field == null)
            {
                this._dateFormatInitialized = true;
                return true;
            }
            this._serverType = await ESRI.ArcGIS.AppCore.Infrastructure.Helpers.QueryDateHelper.GetDataSource(this.FeatureLayer.Url, field);
            // An empty result leaves _dateFormatInitialized false, so the next query tries the
            // lookup again.
            if (string.IsNullOrEmpty(this._serverType))
                return false;
            this._dateFormatInitialized = true;
            return true;
        }

        /// <summary>
        /// The portal item is fetched only when ServiceItemId is set, and the stored Url is then
        /// used.
        /// </summary>
        public async Task<bool> Initialize(bool includeTables = false)
        {
            PortalItemViewModel item = null;
            
            if (!string.IsNullOrEmpty(this.ServiceItemId))
                item = await ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel.GetItemAndData(this.ServiceItemId);
            return await this.Initialize(this.Url, item, includeTables);
        }

        public async Task<bool> Initialize(string url, PortalItemViewModel item = null, bool includeTables = false)
        {
            if (string.IsNullOrEmpty(url))
            {
                _canSelfRepair = false;
                this.IsBroken = true;
                return false;
            }
            // From here on the source counts as repairable, even if the layer initialization below
            // fails.
            _canSelfRepair = true;
            FeatureLayer featureLayer = new FeatureLayer() { Url = url };
            bool initResult = await featureLayer.InitializeLayer(includeTables);
            if (!initResult)
            {
                // A failed initialization leaves the previous Url and FeatureLayer untouched.
                this.IsBroken = true;
                return false;
            }
            this.Url = url;
            if (item != null)
            {
                // A name that is already set is kept, and the layer's name is used only when it is
                // empty.
                if (string.IsNullOrEmpty(this.Name))
                {
                    this.Name = featureLayer.LayerInfo.Name;
                }
                this.ServiceItemId = item.Id;
                this._popupInfo = item.GetPopupInfo(featureLayer.LayerInfo.Id);
            }
            // Assigned last, so a first Initialize that fails leaves FeatureLayer null, and Repair
            // then chooses a full re-initialization.
            this.FeatureLayer = featureLayer;
            this.IsBroken = false;
            return true;
        }
    }
}

/*
 * Drives the basemap gallery tool: it holds whether the gallery is open, whether a load is
 * running, and the list of basemap portal items shown. Opening the gallery triggers a lazy load
 * through GetBasemaps, which calls FindBasemaps to search the portal for the basemap group and
 * then that group's web maps. Choosing a basemap hands it to the map widget and closes the
 * gallery. The list is fetched once and reused on later openings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.BasemapGallery
{
    class BasemapGalleryViewModel : MapToolViewModel
    {
        #region Fields

        private bool _isOpen;
        private bool _isBusy;
        private ArcGISPortalItem[] _basemaps;

        #endregion Fields

        #region Constructors

        public BasemapGalleryViewModel(MapWidgetViewModel mapWidget, BasemapGalleryTool mapTool) :
            base(mapWidget, mapTool)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Closing after applying lets the gallery dismiss itself once a choice is made.
        /// </summary>
        public void SetBasemap(ArcGISPortalItem basemap)
        {
            MapWidget.SetBasemap(basemap);

            IsOpen = false;
        }

        #endregion Public Methods

        #region Properties

        public BasemapGalleryTool MapTool
        {
            get { return Tool as BasemapGalleryTool; }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                SetProperty(ref _isOpen, value, () => IsOpen);

                // Loading happens only on opening and only while Basemaps is null, so a failed
                // search that returned null is retried the next time the gallery opens.
                if (_isOpen)
                {
                    if (Basemaps == null)
                    {
                        GetBasemaps();
                    }
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                SetProperty(ref _isBusy, value, () => IsBusy);
            }
        }

        public ArcGISPortalItem[] Basemaps
        {
            get { return _basemaps; }
            private set
            {
                SetProperty(ref _basemaps, value, () => Basemaps);
            }
        }

        /// <summary>
        /// Fire-and-forget async load; IsBusy brackets the await so the view can show progress
        /// while the portal searches run.
        /// </summary>
        private async void GetBasemaps()
        {
            // Clearing first means the view shows no stale items while the search is in progress.
            Basemaps = null;
            IsBusy = true;

            Basemaps = await FindBasemaps();

            IsBusy = false;
        }

        /// <summary>
        /// Finds the basemaps in two searches: first the basemap group (only the first match is
        /// used), then up to 100 of its items sorted by title. Null when no group is found.
        /// </summary>
        internal static async Task<ArcGISPortalItem[]> FindBasemaps()
        {
            string query = Portal.Instance.ArcGISPortalInfo.BasemapGalleryGroupQuery;

            SearchResultInfo<ArcGISPortalGroup> groupsResult = await ESRI.ArcGIS.AppCore.Infrastructure.Portal.SearchGroupsTaskAsync(ESRI.ArcGIS.AppCore.Infrastructure.Portal.Instance,
                    query, 1, 1);

            // A null result, null results or zero groups all mean there is no basemap group, so no
            // items can be searched.
            if (groupsResult == null || groupsResult.Results == null || groupsResult.Results.Count() == 0)
            {
                return null;
            }

            // Builds a portal query that restricts the item search to the found group, for example
            // "group:abc" when the group Id is abc.
            string itemsQuery = string.Format("group:{0}", groupsResult.Results.First().Id);

            SearchResultInfo<ArcGISPortalItem> result = await ESRI.ArcGIS.AppCore.Infrastructure.Portal.SearchItemsTaskAsync(AppCore.Infrastructure.Portal.Instance,
                itemsQuery, QuerySortField.Title, QuerySortOrder.asc, 100, 1);

            if (result != null && result.Results != null)
            {
                // Only web map items are kept, so the array can hold fewer than the 100 requested,
                // or be empty.
                return result.Results.Where(item => item.Type == ItemType.WebMap).ToArray();
            }

            return null;
        }

        #endregion Properties
    }
}

using ESRI.ArcGIS.AppCore.Widgets.ContentBrowser;
using ESRI.ArcGIS.Client.Portal;
using System;
using System.Linq;
using System.Windows;
using iflib = ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// Provides logic to display content from a web page of services.
    /// </summary>
    public class ContentBrowser
    {
        private readonly ContentBrowserDialogViewModel _dialog;
        private readonly Window _owner;

        /// <summary>
        /// Initializes a new instance of class ContentBrowser.
        /// </summary>
        public ContentBrowser(string title, BrowseItemType itemType, Window owner)
        {
            _owner = owner;
            // An item type with no mapping throws NotImplementedException here, before the dialog
            // exists.
            _dialog = new ContentBrowserDialogViewModel(ToInternal(itemType));
            _dialog.Title = title;
        }

        /// <summary>
        /// Gets the item selected by the user in the dialog.
        /// </summary>
        public ArcGISPortalItem SelectedItem
        {
            get
            {
                // Null while nothing is chosen, including after the user cancels.
                if (_dialog.SelectedItem == null)
                    return null;
                return _dialog.SelectedItem.Item;
            }
        }

        /// <summary>
        /// True if the user selects a web page item; false otherwise.
        /// </summary>
        public bool ShowDialog()
        {
            // Value throws InvalidOperationException if the dialog manager returns a null result.
            return iflib.DialogManager.ShowDialog(_dialog, _owner).Value; ;
        }

        /// <summary>
        /// Translates external type into internal type handled by widget.
        /// </summary>
        private static ESRI.ArcGIS.Client.Portal.ItemType ToInternal(BrowseItemType itemType)
        {
            switch (itemType)
            {
                case BrowseItemType.GeoprocessingService:
                    return ESRI.ArcGIS.Client.Portal.ItemType.GeoprocessingService;

                case BrowseItemType.GeocodingService:
                    return ESRI.ArcGIS.Client.Portal.ItemType.GeocodingService;

                case BrowseItemType.GeometryService:
                    return ESRI.ArcGIS.Client.Portal.ItemType.GeometryService;

                case BrowseItemType.WebMap:
                    return ESRI.ArcGIS.Client.Portal.ItemType.WebMap;

                case BrowseItemType.NetworkAnalysisService:
                    return ESRI.ArcGIS.Client.Portal.ItemType.NetworkAnalysisService;

                default:
                    throw new NotImplementedException();
            }
        }
    }
}

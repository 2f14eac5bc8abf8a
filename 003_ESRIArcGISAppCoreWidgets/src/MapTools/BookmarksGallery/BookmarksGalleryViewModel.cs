/*
 * Keeps a list of bookmark view models in step with the bookmarks of the map widget's current web
 * map. Assigning MapWidget moves the PropertyChanged subscription from the old widget to the new
 * one and, if the new widget is already initialized, builds the list at once. Later, changes to
 * IsInitialized or IsUpdatingMap rebuild the list whenever the map is not updating. Each
 * BookmarkViewModel keeps its bookmark and the widget so it can zoom the map to the bookmark's
 * extent.
 */
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Geometry;
using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Infrastructure;


namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.BookmarksGallery
{
    class BookmarksGalleryViewModel : MapToolViewModel
    {
        #region Fields

        private List<BookmarkViewModel> _bookmarks;

        #endregion Fields

        #region Constructors

        public BookmarksGalleryViewModel(MapWidgetViewModel mapWidget, BookmarksTool gallery) :
            base(mapWidget, gallery)
        {
        }

        #endregion Constructors

        #region Properties

        public override MapWidgetViewModel MapWidget
        {
            get
            {
                return base.MapWidget;
            }
            set
            {
                // Returning on the same instance avoids subscribing the handler twice to one
                // widget.
                if (base.MapWidget == value) return;

                // The handler is removed from the outgoing widget so changes on a map no longer
                // shown cannot rebuild this list.
                if (base.MapWidget != null)
                {
                    base.MapWidget.PropertyChanged -= MapWidget_PropertyChanged;
                }

                base.MapWidget = value;

                if (base.MapWidget != null)
                {
                    base.MapWidget.PropertyChanged += MapWidget_PropertyChanged;

                    // An already-initialized widget will not raise the IsInitialized change again,
                    // so the list is built here instead of waiting for the event.
                    if (base.MapWidget.IsInitialized)
                    {
                        ExtractBookmarks();
                    }
                }
            }
        }

        void MapWidget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => MapWidget.IsInitialized) ||
                e.PropertyNameIs(() => MapWidget.IsUpdatingMap))
            {
                // Both properties funnel into one check: the list is rebuilt only once the map is
                // not mid-update, so a half-loaded web map is never read.
                if (!MapWidget.IsUpdatingMap)
                {
                    ExtractBookmarks();
                }
            }
        }

        private void ExtractBookmarks()
        {
            // With no widget, no web map, or no or zero bookmarks, Bookmarks becomes null rather
            // than an empty list.
            if (MapWidget == null || MapWidget.WebMap == null || MapWidget.WebMap.Bookmarks == null
                || MapWidget.WebMap.Bookmarks.Count == 0)
            {
                Bookmarks = null;

                return;
            }

            // Each rebuild wraps every bookmark in a new view model tied to the current widget and
            // assigns a new list.
            Bookmarks = MapWidget.WebMap.Bookmarks.Select(bookmark =>
                            {
                                return new BookmarkViewModel(bookmark, MapWidget);
                            }).ToList();
        }

        /// <summary>
        /// Gets the list of bookmarks of the current web map
        /// </summary>
        public List<BookmarkViewModel> Bookmarks
        {
            get
            {
                return _bookmarks;
            }
            set
            {
                SetProperty(ref _bookmarks, value, () => Bookmarks);
            }
        }

        #endregion Properties

        /// <summary>
        /// Wraps one web map bookmark for display by Name and for zooming the given map widget to
        /// its extent.
        /// </summary>
        public class BookmarkViewModel : ViewModel
        {
            #region Fields

            private MapWidgetViewModel _mapWidget;
            private ESRI.ArcGIS.Client.WebMap.Bookmark _bookmark;

            #endregion Fields

            #region Constructors

            public BookmarkViewModel(ESRI.ArcGIS.Client.WebMap.Bookmark bookmark, MapWidgetViewModel mapWidget)
            {
                _mapWidget = mapWidget;
                _bookmark = bookmark;
            }

            #endregion Constructors

            #region Properties

            public string Name
            {
                get { return _bookmark.Name; }
            }

            #endregion Properties

            public void ZoomTo()
            {
                _mapWidget.ZoomTo(_bookmark.Extent);
            }
        }
    }

}

/*
 * Code-behind for the bookmarks gallery view; it turns a list box selection into a zoom on the
 * chosen bookmark's view model.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.BookmarksGallery
{
    /// <summary>
    /// Interaction logic for BookmarksGalleryView.xaml
    /// </summary>
    partial class BookmarksGalleryView
    {
        #region Constructors

        public BookmarksGalleryView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        // Choosing a bookmark zooms the map to it.
        private void Bookmark_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The sender is cast directly to ListBox; the as-cast yields null when the selection
            // is cleared or the item is not a BookmarkViewModel, and then nothing happens.
            var bookmark = ((System.Windows.Controls.ListBox)sender).SelectedItem as BookmarksGalleryViewModel.BookmarkViewModel;
            if (bookmark != null)
                bookmark.ZoomTo();
        }

    }

}

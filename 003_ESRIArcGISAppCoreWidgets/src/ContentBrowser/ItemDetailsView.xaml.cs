/*
 * Code-behind for the item details panel, which passes each button click and tag pick on to the
 * ItemDetailsViewModel held in DataContext. The handlers keep no state of their own. Searching,
 * editing details, changing the thumbnail and toggling the tag list are all done by the view
 * model.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class ItemDetailsView : UserControl
    {

        //******************************************************************
        // Constructor
        //******************************************************************
        public ItemDetailsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// DataContext is read and cast on every access, so later clicks use a replaced view model;
        /// anything other than an ItemDetailsViewModel throws here.
        /// </summary>
        private ItemDetailsViewModel ViewModel
        {
            get { return (ItemDetailsViewModel)DataContext; }
        }

        private void OwnerButton_Click(object sender, RoutedEventArgs e)
        {
            // The owner search only runs when an item is loaded; the owner is read from the
            // wrapped Item.Item.
            if (ViewModel.Item != null)
                ViewModel.SearchForOwner(ViewModel.Item.Item.Owner);
        }

        private void FolderButton_Click(object sender, RoutedEventArgs e)
        {
            // An item without a folder starts no folder search.
            if (ViewModel.Item != null && ViewModel.Item.Item.Folder != null)
                ViewModel.SearchForFolder(ViewModel.Item.Item.Folder);
        }

        private void TagButton_Click(object sender, RoutedEventArgs e)
        {
            // The tag text is the clicked button's Content, so each tag button must have a string
            // as its content or the cast throws.
            ViewModel.SearchForTag((string)((Button)sender).Content);
        }

        private void ShowInPortalButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.Item != null)
                ViewModel.ShowInArcGISOnline();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.EditDetails();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.DoneEditingDetails();
        }

        private void CancelEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CancelEditDetails();
        }

        private void BrowseThumbnailButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.BrowseForThumbnail();
        }

        private void UpdateThumbnailButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UpdateThumbnail();
        }

        private void ShowTagListButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowTagList();
        }

        private void HideTagListButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.HideTagList();
        }

        // A tag picked from the user's tags is added to the tag list; the pick is cleared so the
        // same tag can be picked again.
        private void TagsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the pick below raises this event again with no selection, and the null
            // check here ends that second call.
            var tag = TagsListBox.SelectedItem as string;
            if (tag == null)
                return;
            ViewModel.AddUserTag(tag);
            TagsListBox.SelectedItem = null;
        }


    } // class ItemDetailsView
} // namespace ContentBrowser

/*
 * View model for a details panel about one portal item: it shows the item's description, rating,
 * comments, folder and tags, and lets its owner edit them. Setting Item leaves edit mode and
 * starts asynchronous loads of comments and folder name. Editing runs in a set order: EditDetails
 * clones the item into EditItem, the thumbnail and tag methods change only that copy, then
 * DoneEditingDetails uploads it and refreshes the original, or CancelEditDetails drops it. Search
 * requests are not carried out here but raised as events for the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;
using Microsoft.Win32;
using Environment = System.Environment;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal class ItemDetailsViewModel : ViewModel
    {
        #region properties

        /// <summary>
        /// Called in UpdateThumbnail with a pixel size to get a bitmap; when null,
        /// CanUpdateThumbnail stays false.
        /// </summary>
        private readonly ThumbnailDelegate _thumbnailCallback;

        public ItemDetailsViewModel(bool canSearch = false, bool canEdit = false, ThumbnailDelegate thumbnailCallback = null)
        {
            CanSearch = canSearch;
            _allowEditing = canEdit;
            _thumbnailCallback = thumbnailCallback;

            // InitUserTags is async void, so the constructor returns before UserTags is filled,
            // and UserTags stays null if the portal returns no tags.
            InitUserTags();
        }

        private ItemViewModel _item;
        public ItemViewModel Item
        {
            get { return _item; }
            set
            {
                if (SetProperty(ref _item, value))
                {
                    // Runs only when SetProperty reports a new value. AverageRating and CanEdit
                    // are computed from Item, so they are announced by hand.
                    IsEditing = false;
                    UpdateItemComments();
                    UpdateFolderName();

                    NotifyPropertyChanged(() => AverageRating);
                    NotifyPropertyChanged(() => CanEdit);
                }
            }
        }

        private readonly bool _allowEditing;
        public bool CanEdit
        {
            get
            {
                if (_item == null || _item.Item == null)
                    return false;

                // Both conditions must hold: the signed-in user owns the item and the constructor
                // allowed editing.
                return _item.Item.Owner == Portal.Instance.CurrentUser.UserName && _allowEditing;
            }
        }

        private bool _isEditing;
        public bool IsEditing
        {
            get { return _isEditing; }
            private set
            {
                SetProperty(ref _isEditing, value);

                // CanUpdateThumbnail and Description depend on IsEditing, so they are re-announced on
                // every change; a new Item leaves edit mode through here, so Description follows it.
                NotifyPropertyChanged(() => CanUpdateThumbnail);
                NotifyPropertyChanged(() => Description);
            }
        }

        private bool _isSavingEdits;
        public bool IsSavingEdits
        {
            get { return _isSavingEdits; }
            private set { SetProperty(ref _isSavingEdits, value); }
        }

        public bool CanUpdateThumbnail
        {
            get { return _thumbnailCallback != null && IsEditing; }
        }

        private PortalItemViewModel _editItem;
        public PortalItemViewModel EditItem
        {
            get { return _editItem; }
            private set
            {
                SetProperty(ref _editItem, value);
            }
        }

        public string Description
        {
            get
            {
                // While editing, Description reads and writes the clone, so unsaved text never
                // reaches the original. Outside edit mode the setter only re-raises the
                // notification, so the view falls back to the stored text.
                if (IsEditing)
                    return EditItem.Description;

                return Item == null ? null : Item.Item.Description;
            }
            set
            {
                if (IsEditing)
                    EditItem.Description = value;

                NotifyPropertyChanged(() => Description);
            }
        }

        private bool _showUserTags;
        public bool ShowUserTags
        {
            get { return _showUserTags; }
            private set { SetProperty(ref _showUserTags, value); }
        }

        private string[] _userTags;
        public string[] UserTags
        {
            get { return _userTags; }
            private set { SetProperty(ref _userTags, value); }
        }

        private string _editingTagList;
        public string EditingTagList
        {
            get { return _editingTagList; }
            set { SetProperty(ref _editingTagList, value); }
        }
        #endregion

        #region events

        public event EventHandler<string> SearchTag;
        public event EventHandler<string> SearchOwner;
        public event EventHandler<ArcGISPortalFolder> SearchFolder;

        public void SearchForTag(string tag)
        {
            var handler = SearchTag;
            if (handler != null)
                handler(this, tag);
        }

        public void SearchForOwner(string owner)
        {
            var handler = SearchOwner;
            if (handler != null)
                handler(this, owner);
        }

        public void SearchForFolder(ArcGISPortalFolder folder)
        {
            var handler = SearchFolder;
            if (handler != null)
                handler(this, folder);
        }

        #endregion

        #region public interface

        public bool CanSearch { get; private set; }

        public void ShowInArcGISOnline()
        {
            // Process.Start with a URL opens it with the shell's default handler. Item must be
            // set, or this throws.
            var uriString = ESRI.ArcGIS.AppCore.Infrastructure.Portal.HomeUrl + "item.html?id=" + Item.Item.Id;
            var uri = new Uri(uriString);
            var startInfo = new ProcessStartInfo(uri.AbsoluteUri);
            Process.Start(startInfo);
        }

        public double AverageRating
        {
            // Scales the portal's rating into a fraction, e.g. 3.5 becomes 0.7. With no item it is
            // 0.
            get { return Item == null ? 0.0 : Item.Item.AvgRating / 5.0; }
        }

        public async void EditDetails()
        {
            // create a copy of this item that we can use to hold edits.
            EditItem = await _item.Item.Clone();
            // Tags are edited as one comma-separated string, separate from the clone's Tags, and
            // parsed only on save. IsEditing turns on only after the awaited clone exists.
            EditingTagList = EditItem.TagList;
            IsEditing = true;
        }

        public async void DoneEditingDetails()
        {
            // Stays true across the awaited upload and refresh. Edited tag text is split on commas
            // and trimmed, e.g. "maps, gis ,roads" gives maps, gis and roads. Empty text clears
            // the tags.
            IsSavingEdits = true;

            // copy the edited property changes back over.
            if (EditingTagList != EditItem.TagList)
                EditItem.Tags = string.IsNullOrEmpty(EditingTagList) ? null : EditingTagList.Split(',').Select(t => t.Trim()).ToArray();

            // No upload happens when none of the five compared fields differ from the original.
            // Tag parsing runs first so that tag edits count.
            if (IsDirty(EditItem))
            {
                // The update always sends the file found at the path held in EditItem.Thumbnail.
                // The stream is closed once Update completes.
                using (var fs = new FileStream(EditItem.Thumbnail.OriginalString, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    await EditItem.Update(fs);
                }

                // if this item is using a thumbnail from IE's cache, we can delete it from 
                // the cache now to save disk space.  
                if (EditItem.Thumbnail.OriginalString.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)))
                {
                    // A failed delete is only logged, so it cannot abort the save.
                    try
                    {
                        File.Delete(EditItem.Thumbnail.OriginalString);
                    }
                    catch
                    {
                        Debug.WriteLine("failed to delete " + EditItem.Thumbnail.OriginalString);
                    }
                }

                // Reloads the original from the portal. The Item reference does not change, so
                // SetProperty would not fire, and the notification is raised directly.
                await Item.Item.Refresh();
                NotifyPropertyChanged(() => Item);
            }
            
            EditItem = null;
            IsSavingEdits = false;
            // Turning edit mode off re-announces Description, which now reads the refreshed
            // original.
            IsEditing = false;
        }

        private bool IsDirty(PortalItemViewModel item)
        {
            // Uri's equality operators compare values, so choosing the same path again counts as
            // unchanged.
            if (item.Title != _item.Item.Title ||
                item.Thumbnail != _item.Item.Thumbnail ||
                item.Snippet != _item.Item.Snippet ||
                item.TagList != _item.Item.TagList ||
                item.Description != _item.Item.Description)
            {
                return true;
            }

            return false;
        }

        public void CancelEditDetails()
        {
            // Nothing was written to Item during editing, so dropping the clone discards every
            // change.
            IsEditing = false;
            EditItem = null;
        }

        public void BrowseForThumbnail()
        {
            var dlg = new OpenFileDialog()
            {
                Title = StringResources.ChooseThumbnailCaption,
                DefaultExt = "png",
                Filter = "PNG Files (*.png)|*.png",                
            };

            // A cancelled dialog leaves the thumbnail unchanged.
            if (DialogManager.ShowFileDialog(dlg, this) == false)
                return;

            try
            {
                // The Uri constructor can throw on a malformed name. The error is shown as a
                // message, and the file itself is not read until save.
                EditItem.Thumbnail = new Uri(dlg.FileName, UriKind.RelativeOrAbsolute);
            }
            catch
            {
                string message = string.Format(StringResources.CannotLoadImage, dlg.FileName);
                DialogManager.ShowMessageBox(message, StringResources.SetThumbnail);
            }
        }

        public void UpdateThumbnail()
        {            
            // Asks the callback for a 200 by 133 image and saves it as PNG under a random name in
            // the Internet cache folder, so that DoneEditingDetails can delete it after upload.
            // The callback must be non-null, which CanUpdateThumbnail reports.
            var bitmapSource = _thumbnailCallback.Invoke(200, 133);
            var pngEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            pngEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), Path.GetRandomFileName());
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                pngEncoder.Save(fs);
            }

            EditItem.Thumbnail = new Uri(path, UriKind.RelativeOrAbsolute);
        }

        private async void InitUserTags()
        {
            // Loaded once per instance for the signed-in user. The tag texts are offered to
            // AddUserTag.
            var userTags = await Portal.GetUserTagsAsync(Portal.Instance.CurrentUser);
            if (userTags != null)
                UserTags = userTags.Select(t => t.Tag).ToArray();
        }

        public void ShowTagList()
        {
            ShowUserTags = true;
        }

        public void HideTagList()
        {
            ShowUserTags = false;
        }

        public void AddUserTag(string usertag)
        {
            // Outer commas and spaces are trimmed first so no empty entry appears, e.g. "maps, "
            // plus "gis" gives "maps, gis", and ", " plus "gis" gives "gis". Duplicates are not
            // checked.
            if (string.IsNullOrEmpty(EditingTagList))
            {
                EditingTagList = usertag;
                return;
            }

            EditingTagList = EditingTagList.Trim(',', ' ');
            if (!string.IsNullOrEmpty(EditingTagList))
                EditingTagList += ", ";
            EditingTagList += usertag;
        }
        #endregion

        #region helpers

        /// <summary>
        /// Stays false until comments have been loaded for the item.
        /// </summary>
        public bool HasComments { get { return Item != null && Item.Item.Comments != null && Item.Item.Comments.Length > 0; } }

        private async void UpdateItemComments()
        {
            // Comments are fetched only the first time. The notification after the await is sent
            // in every case.
            if (Item != null && Item.Item.Comments == null)
                await Item.Item.GetComments();

            // comments may have changed even if they weren't null.  
            NotifyPropertyChanged(() => HasComments);
        }
        
        private string _folderName;
        public string FolderName
        {
            get { return _folderName; }
            private set { SetProperty(ref _folderName, value); }
        }

        private async void UpdateFolderName()
        {
            // A folder name is shown only for items owned by the signed-in user; for all other
            // items it is null.
            if (Item == null || Portal.Instance.CurrentUser == null || Item.Item.Owner != Portal.Instance.CurrentUser.UserName)
            {
                FolderName = null;
                return;
            }

            if (Item.Item.Folder != null)
            {
                FolderName = GetFolderName(Item.Item);
                return;
            }

            // Cleared before awaiting so the previous item's name is not shown. After the await,
            // the check that Item is unchanged stops a slow reply for an earlier item from
            // overwriting the name.
            FolderName = null;
            var itemViewModel = Item;
            await itemViewModel.Item.GetFolder();
            if (Item == itemViewModel)
                FolderName = GetFolderName(itemViewModel.Item);
        }

        private static string GetFolderName(PortalItemViewModel item)
        {
            // A folder with a non-empty Id gives its title. No folder, or an empty Id, falls back
            // to the owner's name.
            return item.Folder != null && !string.IsNullOrEmpty(item.Folder.Id) ? item.Folder.Title : item.Owner;
        }

        #endregion
    }
}

/*
 * Holds a details view model for one portal item, to be shown in a dialog with a bindable Title.
 */
using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.AppCore.ContentBrowser;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal class ItemDetailsDialogViewModel : DialogViewModel
    {
        #region Fields
        string _title;
        ItemDetailsViewModel _details;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Both constructors pass false, canEdit and the thumbnail callback to the details model
        /// and wrap the item with a null owner. They differ only in taking a raw portal item or a
        /// PortalItemViewModel.
        /// </summary>
        public ItemDetailsDialogViewModel(ArcGISPortalItem item, bool canEdit = false, ThumbnailDelegate thumbnailCallback = null)
        {
            _details = new ItemDetailsViewModel(false, canEdit, thumbnailCallback);
            _details.Item = new ItemViewModel(item, null);
        }

        public ItemDetailsDialogViewModel(PortalItemViewModel item, bool canEdit = false, ThumbnailDelegate thumbnailCallback = null)
        {
            _details = new ItemDetailsViewModel(false, canEdit, thumbnailCallback);
            _details.Item = new ItemViewModel(item, null);
        }
        #endregion
        
        #region Properties
        public String Title
        {
            get { return _title; }
            set
            {
                // Neither constructor sets Title, so it stays null until a caller assigns it.
                SetProperty(ref _title, value, "Title");
            }
        }
        public ItemDetailsViewModel Details
        {
            get { return _details;}
        }
        #endregion
    } 
}

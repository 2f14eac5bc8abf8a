/*
 * Backs a share panel for the current operation: it tracks which of three sharing modes is active,
 * builds a desktop link and a web link to the operation's content item, and opens an email draft
 * carrying them. The constructor reads the operation from the main view model once. Only an owner
 * gets a people-sharing sub-panel and starts in People mode; anyone else starts in Link mode. The
 * three Selected setters switch the mode and activate or deactivate that sub-panel, and
 * deactivating it can prompt about unsaved edits. LinkUri and WebUri both find the portal's base
 * address by cutting the portal URL at "/sharing".
 */
using System;
using System.Diagnostics;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    internal class SharePanelViewModel : ViewModel
    {
        public enum ShareType
        {
            People,
            Link,
            EMail
        }
        private readonly OperationViewModel _operationViewModel;
        /// <summary>
        /// Starts as People, the first enum value, and stays there when there is no operation, with
        /// no sub-panel behind it.
        /// </summary>
        private ShareType _type;
        /// <summary>
        /// Null unless the current user owns the item, so every use checks for null first.
        /// </summary>
        private SharePeoplePanelViewModel _sharePeoplePanel;

        public SharePanelViewModel()
        {
            // Taken once, so a later change to the main view model's operation is not seen by this
            // panel.
            _operationViewModel = MainViewModel.Instance.Operation;

            if (_operationViewModel == null)
                return;

            if (IsOwner)
            {
                _sharePeoplePanel = new SharePeoplePanelViewModel(this, _operationViewModel);
                _type = ShareType.People;
                _sharePeoplePanel.Activate();
            }
            else
            {
                // Goes through the setter: _type is still People, so it becomes Link and the null
                // sub-panel is skipped.
                LinkSelected = true;
            }

        }


        public string LinkUri
        {
            get
            {
                if (_operationViewModel == null)
                    return null;
                var item = _operationViewModel.ContentItem;
                // With InstallUrl "{install}" and item id "abc", this gives "{install}?open=abc".
                var uri = String.Format("{0}?open={1}", AppSettings.Current.InstallUrl, item.Id);
                // The base address is added as portalUrl only for the online version running
                // against a private portal.
                if (AppSettings.Current.IsOnlineVersion &&
                        Portal.Instance.ArcGISPortalInfo.PortalMode == PortalMode.PrivateArcGIS)
                {
                    string baseUrl = Portal.Url;
                    // A portal URL ending in "/arcgis/sharing/rest" is cut back to ".../arcgis". A
                    // URL without "/sharing" is kept whole.
                    var i = Portal.Url.IndexOf("/sharing", StringComparison.OrdinalIgnoreCase);
                    if (i >= 0)
                        baseUrl = baseUrl.Substring(0, i);
                        
                    uri += "&portalUrl=" + baseUrl;
                }
                return uri;

            }
        }

        public string WebUri
        {
            get
            {
                if (!ShowWebLink) 
                    return null;
                if (_operationViewModel.ContentItem == null) 
                    return null;
                var item = _operationViewModel.ContentItem;
                // For Online, the host is the organization's URL key joined to the custom base
                // URL, for example "{protocol}{urlKey}.{baseUrl}/apps/dashboard/index.html#/{id}".
                // Index {3} puts the protocol first.
                if (Portal.Instance.ArcGISPortalInfo.PortalMode == PortalMode.Online)
                {
                    string baseUrl = Portal.Instance.ArcGISPortalInfo.CustomBaseUrl;
                    string urlKey = Portal.Instance.ArcGISPortalInfo.UrlKey;
                    string protocol = Portal.Instance.ArcGISPortalInfo.IsAllSSL ? "https://" : "http://";
                    return string.Format("{3}{0}.{1}/apps/dashboard/index.html#/{2}", urlKey, baseUrl, item.Id, protocol);
                }
                else
                {
                    // Other portal modes use the same "/sharing" trimming as LinkUri.
                    string baseUrl = Portal.Url;
                    var i = Portal.Url.IndexOf("/sharing", StringComparison.OrdinalIgnoreCase);
                    if (i >= 0)
                        baseUrl = baseUrl.Substring(0, i);
                    return string.Format("{0}/apps/dashboard/index.html#/{1}", baseUrl, item.Id);
                }
            }
        }

        public void Email()
        {
            // Create the email message
            var item = _operationViewModel.ContentItem;
            string msg;
            // The body includes the web link only when WebUri would return a value.
            if (ShowWebLink)
            {
                // The links are URL-encoded so that their own "?" and "&" do not split the mailto
                // query. The title is inserted unencoded.
                msg = string.Format(StringResources.ShareWindowsAndWebEmailBody,
                    item.Title,
                    System.Web.HttpUtility.UrlEncode(LinkUri),
                    System.Web.HttpUtility.UrlEncode(WebUri));
            }
            else
            {
                msg = string.Format(StringResources.ShareWindowsEmailBody,
                    item.Title,
                    System.Web.HttpUtility.UrlEncode(LinkUri));
            }
            string url = string.Format("mailto:?subject=Emailing: {0}&body={1}",
                item.Title,
                msg);

            // Launch the email client
            try
            {
                // Starting a mailto URL hands it to the shell's default mail handler.
                Process.Start(new ProcessStartInfo(url));
            }
            catch
            {
                // Any failure to start the handler is swallowed, so the caller gets neither a
                // result nor an error.
                return;
            }
        }

        public bool ShowWebLink
        {
            get
            {
                // Both conditions are needed: a tablet operation, and a portal version of 3.2 or
                // later.
                return (
                    (_operationViewModel is TabletOperationViewModel) &&
                    (Portal.CurrentVersion >= new Version(3, 2)));
            }
        }
        public bool IsOwner
        {
            get
            {
                // With no operation or no item this is false, so the constructor takes the Link
                // path.
                if (_operationViewModel == null || _operationViewModel.ContentItem == null)
                    return false;

                return Portal.Instance.CurrentUser.UserName == _operationViewModel.ContentItem.Owner;
            }
        }
        public ViewModel SharePeople
        {
            get { return _sharePeoplePanel; }
        }        

        public bool PeopleSelected
        {
            get
            {
                return _type == ShareType.People;
            }
            set
            {
                // Already in People mode, so the no-op Activate is not repeated.
                if (_type == ShareType.People && value)
                    return;

                if (value)
                {
                    _type = ShareType.People;
                    if (_sharePeoplePanel != null)
                        _sharePeoplePanel.Activate();
                }
                else
                {
                    // Setting false only deactivates the sub-panel and leaves _type unchanged. The
                    // mode changes only when another flag is set to true.
                    if (_sharePeoplePanel != null)
                        _sharePeoplePanel.Deactivate();
                }
            }
        }

        public bool LinkSelected
        {
            get
            {
                return _type == ShareType.Link;
            }
            set
            {
                // False is ignored here; leaving Link happens by setting another mode to true.
                if (_type == ShareType.Link && value)
                    return;

                if (value)
                {
                    _type = ShareType.Link;
                    // Leaving People deactivates the sub-panel, which asks whether to save pending
                    // edits.
                    if (_sharePeoplePanel != null)
                        _sharePeoplePanel.Deactivate();
                }
            }
        }      

        public bool EMailSelected
        {
            get
            {
                return _type == ShareType.EMail;
            }
            set
            {
                if (_type == ShareType.EMail && value)
                    return;

                if (value)
                {
                    _type = ShareType.EMail;
                    if (_sharePeoplePanel != null)
                        _sharePeoplePanel.Deactivate();
                }
            }
        }   
    }
}

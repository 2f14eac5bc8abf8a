/*
 * Wraps an ArcGIS portal folder for the content browser, exposing its id, creation date and a
 * display title, and fetches the folder's items through Portal when asked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.ContentBrowser
{
    internal class PortalFolderViewModel : ViewModel
    {
        private readonly ArcGISPortalFolder _portalFolder;

        public PortalFolderViewModel(ArcGISPortalFolder portalFolder, string title = null)
        {
            _portalFolder = portalFolder;
            // A null or empty title argument falls back to the folder's own title.
            Title = string.IsNullOrEmpty(title) ? _portalFolder.Title : title;
        }

        public string Id { get { return _portalFolder.Id; } }

        public string Title { get; private set; }

        public DateTime CreationDate { get { return _portalFolder.CreationDate; } }

        public async Task<IEnumerable<ArcGISPortalItem>> GetItemsAsync()
        {
            // A folder with a null or empty id is queried through its ArcGISPortalUser instead of
            // as a folder.
            return string.IsNullOrEmpty(_portalFolder.Id)
                ? await Portal.GetItemsAsync(_portalFolder.ArcGISPortalUser)
                : await Portal.GetItemsAsync(_portalFolder);
        }
    }
}

/*
 * Activating the panel shows busy state, reloads the owner's shared recent-items list and then
 * hands the loaded items to SetItems, so each activation refreshes the panel.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
  internal class RecentViewModel : BrowserPanelViewModel, IScreen
  {
    public RecentViewModel(ContentBrowserDialogViewModel owner, IList<ESRI.ArcGIS.Client.Portal.ItemType> types) : base(owner, types)
    {
      Title = StringResources.RecentPanelTitle;
    }

    #region IScreen Members

    public void Activate()
    {
      RetrieveItems();
    }

    public void Deactivate()
    {
    }

    #endregion

    async void RetrieveItems()
    {
      IsBusy = true;
      // Clearing Items before the await keeps the previous list from showing while loading runs.
      Items = null;
      await Owner.RecentItems.LoadItems();
      SetItems(Owner.RecentItems.Items, false);
      IsBusy = false;
    }
  }
}

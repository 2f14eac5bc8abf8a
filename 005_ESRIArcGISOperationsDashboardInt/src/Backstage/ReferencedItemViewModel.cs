/*
 * Wraps a portal item looked up by id for display. The constructor starts an asynchronous load
 * that fetches the item, then the groups it is shared with, and raises one change notification
 * once both are stored. Until that load finishes Item is null, so Image returns null, IsOwner is
 * false and ShowDetails does nothing. Image picks an icon from the item type and falls back to
 * type keywords.
 */
using System;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
  internal class ReferencedItemViewModel : ViewModel
  {
    public ReferencedItemViewModel(string id)
    {
      // Init is async void, so the constructor returns before the item is loaded.
      Init(id);
    }

    public PortalItemViewModel Item { get; private set; }

    public string[] SharedGroupIds { get; private set; }

    public Uri Image
    {
      get
      {
        if (Item != null)
        {
          if (Item.Type == ItemType.OperationView)
            return new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/addIn16.png", UriKind.RelativeOrAbsolute);

          if (Item.Type == ItemType.Map)
            return new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/map16.png", UriKind.RelativeOrAbsolute);

          if (Item.Type == ItemType.MapService)
            return new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/MapService16.png", UriKind.RelativeOrAbsolute);

          if (Item.Type == ItemType.FeatureService)
            return new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/FeatureService16.png", UriKind.RelativeOrAbsolute);

          // This is reached only when none of the four types above matched; the comparison ignores
          // case, so a keyword "Map Tool" matches.
          if (Item.TypeKeywords.FirstOrDefault(tk => tk.ToLower() == "widget" || tk.ToLower() == "map tool" || tk.ToLower() == "feature action") != null)
            return new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/extensionConfig16.png", UriKind.RelativeOrAbsolute);
        }

        return null;
      }
    }

    public bool IsOwner
    {
      get 
      {
        // The user name must match the owner exactly, including case.
        return Item != null && Portal.Instance.CurrentUser.UserName == Item.Owner;
      }    
    }

    public void ShowDetails()
    {
      if (Item == null)
        return;

      // HomeUrl is joined directly to the relative page, so it needs its trailing separator.
      var url = Portal.HomeUrl + @"item.html?id=" + Item.Id;
      var uri = new Uri(url);
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri));
    }

    private async void Init(string id)
    {
      ArcGISPortalItem portalItem = await Portal.GetItem(id);
      // When the lookup yields null, Item stays null and no notification is raised.
      if (portalItem == null)
        return;

      Item = new PortalItemViewModel(portalItem);

      var info = await Portal.GetSharedGroupsTaskAsync(Item.Item);

      if (info != null)
      {
        // SharedGroupIds stays null when the groups info or its ids are missing.
        if (info.GroupIds != null)
          SharedGroupIds = info.GroupIds.ToArray();
      }

      NotifyPropertyChanged();
    }
  }
}

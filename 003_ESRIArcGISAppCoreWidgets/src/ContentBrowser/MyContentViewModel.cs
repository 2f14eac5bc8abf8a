using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;


namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
  internal class MyContentViewModel : BrowserPanelViewModel, IScreen
  {
    PortalFolderViewModel _selectedFolder;
    SortOrderOption _selectedSortOption;
    int _folderContentRequest;

    public MyContentViewModel(ContentBrowserDialogViewModel owner, IList<ItemType> types) : base(owner, types)
    {
      Title = StringResources.MyContentPanelTitle;
      Folders = new System.Collections.ObjectModel.ObservableCollection<PortalFolderViewModel>();
      InitSortOptions();
    }

    public System.Collections.ObjectModel.ObservableCollection<PortalFolderViewModel> Folders { get; private set; }

    public PortalFolderViewModel SelectedFolder
    {
      get { return _selectedFolder; }
      set
      {
        if (SetProperty(ref _selectedFolder, value, () => SelectedFolder))
          UpdateFolderContent();
      }
    }

    #region IScreen Members

    public void Activate()
    {
      GetFolders();
    }

    public void Deactivate()
    {
    }

    #endregion

    /// <summary>
    /// Runs on every activation, so it merges with the existing list instead of replacing it,
    /// keeping the view models of folders that are still present.
    /// </summary>
    async void GetFolders()
    {
      IsBusy = true;
      var myFolder = new ArcGISPortalFolder(Portal.Instance.CurrentUser);
      var folders = await Portal.GetFoldersAsync(Portal.Instance.CurrentUser);
      // A null folder list leaves the current folders untouched and only clears the busy flag.
      if (folders == null)
      {
        IsBusy = false;
        return;
      }

      var userFolders = folders.ToList();
      var aggregatedFolders = Folders.ToList();

      // Drops folders no longer on the portal but never the root folder, which the portal list
      // does not contain.
      foreach (var currentFolder in aggregatedFolders.Where(f => f.Id != myFolder.Id)
        .Where(currentFolder => userFolders.All(f => f.Id != currentFolder.Id)))
      {
        Folders.Remove(currentFolder);
      }

      foreach (var newUserFolder in userFolders.Where(newUserFolder => !Folders.Any(f => f.Id == newUserFolder.Id)))
      {
        Folders.Add(new PortalFolderViewModel(newUserFolder));
      }


      // The user's root folder is not in the list the portal returns, so it is kept from a
      // previous load or built here from the current user name.
      var myContentItem = Folders.FirstOrDefault(f => f.Id == myFolder.Id) ?? 
        new PortalFolderViewModel(myFolder, Portal.Instance.CurrentUser.UserName);
      var othersFolders = (from f in Folders
                          where f.Id != myFolder.Id
                          orderby f.Title
                          select f).ToList();

      var selectedFolder = SelectedFolder;
      // Rebuilt from scratch so the root folder is always first and the others follow sorted by
      // title, whatever order the add and remove steps left.
      Folders.Clear();
      Folders.Add(myContentItem);
      foreach (var folder in othersFolders)
        Folders.Add(folder);

      // Keeps the previous selection across reloads when its folder still exists; otherwise falls
      // back to the root folder at index zero.
      if (selectedFolder == null || Folders.All(f => f.Id != selectedFolder.Id))
        SelectedFolder = Folders.Count > 0 ? Folders[0] : null;
      else
        SelectedFolder = selectedFolder;

      IsBusy = false;
    }

    async void UpdateFolderContent()
    {
      // Clears the shown items before the await so the previous folder's content is not displayed
      // while the new one loads.
      Items = null;
      var request = ++_folderContentRequest;
      if (_selectedFolder == null)
      {
        IsBusy = false;
        return;
      }
      IsBusy = true;
      var userContent = await _selectedFolder.GetItemsAsync();
      if (request != _folderContentRequest)
        return;

      IsBusy = false;
      SetFolderContent(userContent);
    }

    void SetFolderContent(IEnumerable<ArcGISPortalItem> userContent)
    {
      // A null result leaves the items cleared by the caller.
      if (userContent == null)
        return;
      var items = OrderItems(userContent);
      SetItems(items, true);
    }


    IEnumerable<ArcGISPortalItem> OrderItems(IEnumerable<ArcGISPortalItem> items)
    {
      switch (SelectedSortOption.Field)
      {
        case SortOrderOption.SortField.CreationDate:
          // Date sorts always run newest first and ignore Ascending; only the title options use
          // it.
          return items.OrderByDescending(item => item.CreationDate);
        case SortOrderOption.SortField.ModificationDate:
          return items.OrderByDescending(item => item.ModificationDate);
        case SortOrderOption.SortField.Title:
          return SelectedSortOption.Ascending ? items.OrderBy(item => item.Title) : items.OrderByDescending(item => item.Title);
      }
      // Reached only for a field value outside the enumeration; falls back to title ascending.
      return items.OrderBy(item => item.Title);
    }

    public override void OnItemOverviewShowMoreInfo()
    {
      Owner.ShowItemDetails(SelectedFolder != null ? SelectedFolder.Title : null);
    }


    /// <summary>
    /// Represents supported options to order catalog items. 
    /// </summary>
    internal class SortOrderOption : Observable
    {
      bool _isSelected;

      /// <summary>
      /// Represents the fields by which the catalog items can be sorted.
      /// </summary>
      public enum SortField
      {
        /// <summary>
        /// Sort by date of creation.
        /// </summary>
        CreationDate,
        /// <summary>
        /// Sort by date of last modification.
        /// </summary>
        ModificationDate,
        /// <summary>
        /// Sort by title.
        /// </summary>
        Title
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="SortOrderOption"/> class.
      /// </summary>
      /// <param name="caption">The label of the option.</param>
      /// <param name="field">The field by which the items are to be sorted.</param>
      /// <param name="ascending">if set to <c>true</c> the catalog items are sorted in ascending order.</param>
      public SortOrderOption(string caption, SortField field, bool ascending = false)
      {
        Caption = caption;
        Field = field;
        Ascending = ascending;
      }

      /// <summary>
      /// Gets the label of the option.
      /// </summary>
      /// <value>The label of the option.</value>
      public string Caption { get; private set; }

      /// <summary>
      /// Gets the sorting field of the option. 
      /// </summary>
      /// <value>The sorting field of the option.</value>
      public SortField Field { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the catalog items are sorted in ascending order.
      /// </summary>
      /// <value><c>true</c> if the catalog items are sorted in ascending order; otherwise, <c>false</c>.</value>
      public bool Ascending { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the order option is currently being used.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if the order option is currently being used; otherwise, <c>false</c>.
      /// </value>
      public bool IsSelected
      {
        get { return _isSelected; }
        internal set { SetProperty(ref _isSelected, value, () => IsSelected); }
      }
    }

    /// <summary>
    /// Gets the catalog items ordering options.
    /// </summary>
    /// <value>The catalog items ordering options.</value>
    public SortOrderOption[] SortOptions { get; private set; }

    /// <summary>
    /// Gets or sets the catalog items ordering option currently being used.
    /// </summary>
    /// <value>ordering option currently being used.</value>
    public SortOrderOption SelectedSortOption
    {
      get { return _selectedSortOption; }
      set
      {
        // Clears the flag on the old option before the swap so at most one option shows as
        // selected.
        if (_selectedSortOption != null)
          _selectedSortOption.IsSelected = false;
        SetProperty(ref _selectedSortOption, value, () => SelectedSortOption);
        if (_selectedSortOption != null)
          _selectedSortOption.IsSelected = true;
      }
    }

    /// <summary>
    /// Changing the sort reloads the folder's items from the portal rather than reordering the
    /// current list.
    /// </summary>
    public void SetSortOption(SortOrderOption sortOption)
    {
      SelectedSortOption = sortOption;
      UpdateFolderContent();
    }

    private void InitSortOptions()
    {
      var options = new List<SortOrderOption>
      {
      new SortOrderOption(StringResources.MostRecentlyModified, SortOrderOption.SortField.ModificationDate),
      new SortOrderOption(StringResources.MostRecentlyAdded, SortOrderOption.SortField.CreationDate),
      new SortOrderOption(StringResources.TitleAZ, SortOrderOption.SortField.Title, true),
      new SortOrderOption(StringResources.TitleZA, SortOrderOption.SortField.Title, false) 
      };
      SortOptions = options.ToArray();
      // The first option, most recently modified, is the default order.
      SelectedSortOption = SortOptions[0];
    }

  }
}

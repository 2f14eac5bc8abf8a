/*
 * Represents the single category node that gathers data sources with no map, widget, query or
 * feature-service branch of their own. The selector creates it with the first such source and
 * appends later ones through AddDataSourceChild, so it always has at least one child. It starts
 * expanded, and selecting it only expands it.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
  /// <summary>
  /// A view model representing a data source node in the tree.
  /// </summary>
  internal class CustomDataSourceViewModel : TreeViewItemViewModel
  {
    private DataSourceSelectorViewModel _dataSourceSelector;

    /// <summary>
    /// The null parent makes this a root node, so the upward Parent walk in SelectDataSource stops
    /// here.
    /// </summary>
    public CustomDataSourceViewModel(DataSourceSelectorViewModel dataSourceSelector, DataSource dataSource) : base(null, false)
    {
      _dataSourceSelector = dataSourceSelector;
      AddDataSourceChild(dataSource);

      IsExpanded = true;
    }

    public string Name { get { return StringResources.CustomDataSources; } }

    public ImageSource Image
    {
      get { return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/CustomDataSource16.png", System.UriKind.Relative)); }
    }

    internal void AddDataSourceChild(DataSource dataSource)
    {
      // Each child's SelectedName becomes the localized category name, a hyphen, then the source's
      // own name.
      Children.Add(new DataSourceViewModel(_dataSourceSelector, this, dataSource, Name));
    }

    protected override void ItemSelected()
    {
      if (!IsExpanded)
        IsExpanded = true;
    }
  }
}

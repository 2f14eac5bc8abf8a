/*
 * Offers a follow action for a single point feature and, once following starts, shows a follow
 * toolbar on the map. CanExecute requires one feature, a map view model found for the data source
 * and a point layer. Execute repeats the count and map checks, awaits FollowFeature, then sets the
 * toolbar.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using AppCore.Widgets.Models.FeatureActions;
  using AppCore.Widgets.Widgets.Map;
  using ESRI.ArcGIS.Client.Tasks;

  internal class FollowActionViewModel : FeatureActionViewModel
  {
    public FollowActionViewModel( FollowAction action )
      : base(action)
    {
    }

    public override bool CanExecute( DataSource dataSource, IList<Client.Graphic> features )
    {
      // Empty or multi-feature selections disable the action.
      if (features.Count != 1)
        return false;

      if (MapWidgetViewModel.Find(dataSource) == null)
        return false;

      var layer = dataSource.FeatureLayer;
      if (layer == null)
        return false;

      // Only point features can be followed; any other geometry type makes the action unavailable.
      return layer.LayerInfo.GeometryType == GeometryType.Point;
    }

    [SuppressMessage("", "CA1031")]
    public override async void Execute( DataSource dataSource, IList<Client.Graphic> features )
    {
      if (features.Count == 1)
      {
        var mapViewModel = MapWidgetViewModel.Find(dataSource);
        if (mapViewModel != null)
        {
          var started = await mapViewModel.FollowFeature(dataSource, features[0]);
          if (started)
          {
            // An existing follow toolbar is kept, so following again creates no new toolbar.
            if (!(mapViewModel.Toolbar is FollowFeatureToolbarViewModel))
              mapViewModel.Toolbar = new FollowFeatureToolbarViewModel(mapViewModel);
          }
        }
      }
    }
  }
}

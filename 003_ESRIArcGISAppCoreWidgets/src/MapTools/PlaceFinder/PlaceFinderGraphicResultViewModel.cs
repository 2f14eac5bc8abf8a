/*
 * Represents a place-finder result backed either by a graphic feature or by a bare map point. A
 * feature gets a default symbol chosen by its geometry type. The zoom extent is worked out by the
 * base class and cached only for geometries that have width.
 */
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
  class PlaceFinderGraphicResultViewModel : PlaceFinderResultViewModel
  {
    private Envelope _extent;
    private readonly MapPoint _location;

    public PlaceFinderGraphicResultViewModel(PlaceFinderViewModel placeFinder, string displayName, string description, Graphic feature)
      : base(placeFinder)
    {
      DisplayName = displayName;
      Description = description;
      Feature = feature;
      // Overwrites any symbol the feature already had, so it shows the shared fill, line or marker
      // symbol.
      Feature.Symbol = GetDefaultSymbol(Feature.Geometry);
    }

    public PlaceFinderGraphicResultViewModel(PlaceFinderViewModel placeFinder, MapPoint location, string displayName, string description)
      : base(placeFinder)
    {
      _location = location;
      DisplayName = displayName;
      Description = description;
    }

    public override async Task<Envelope> GetExtent()
    {
      if (_extent != null)
      {
        return _extent;
      }

      // With no feature, this needs the point constructor to have set _location; a feature with a
      // point geometry also gives a zero-width extent.
      var extent = Feature != null ? Feature.Geometry.Extent : _location.Extent;
      var zoomExtent = await GetZoomExtent(extent);

      // the zoom extent of a point depends on the current map extent, so it is not cached
      if (extent.Width != 0)
        return _extent = zoomExtent;

      return zoomExtent;
    }

    public override async Task<MapPoint> GetCenter()
    {
      var extent = await GetExtent();
      return extent.GetCenter();
    }
  }
}

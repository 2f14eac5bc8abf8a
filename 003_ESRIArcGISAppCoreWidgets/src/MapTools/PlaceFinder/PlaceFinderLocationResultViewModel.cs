using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
  /// <summary>
  /// A geocoder result: a WGS84 location with the locator's attributes (score, rank, extent).
  /// </summary>
  class PlaceFinderLocationResultViewModel : PlaceFinderResultViewModel
  {
    private readonly MapPoint _location;
    private readonly IDictionary<string, object> _attributes;

    public PlaceFinderLocationResultViewModel(PlaceFinderViewModel placeFinder, string displayName, MapPoint location, IDictionary<string, object> attributes)
      : base(placeFinder)
    {
      DisplayName = displayName;
      _location = location;
      _attributes = attributes ?? new Dictionary<string, object>();
      Score = ToDouble(LocatorService.ScoreField) ?? 0;
      Rank = ToDouble(LocatorService.RankField);
    }

    public double Score { get; private set; }
    public double? Rank { get; private set; }

    private double? ToDouble(string field)
    {
      object value;
      if (!_attributes.TryGetValue(field, out value) || value == null || string.IsNullOrEmpty(value.ToString()))
        return null;
      return Convert.ToDouble(value);
    }

    public override async Task<Envelope> GetExtent()
    {
      // The locator's extent fields win; without them the location's own (empty) extent is padded.
      var extent = await CalculateExtent(_attributes, PlaceFinder.SpatialReference) ?? _location.Extent;
      return await GetZoomExtent(extent);
    }

    public override async Task<MapPoint> GetCenter()
    {
      return await GeometryService.Project(_location, PlaceFinder.SpatialReference) as MapPoint;
    }
  }
}

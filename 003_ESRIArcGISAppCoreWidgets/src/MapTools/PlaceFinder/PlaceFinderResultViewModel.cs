/*
 * Base view model for place-finder search results: it holds the owning PlaceFinderViewModel,
 * display text and graphics, and leaves extent and center to subclasses. Helpers turn locator
 * bounding-box attributes, or a geometry's extent, into a zoom envelope in the map's spatial
 * reference by projecting through GeometryService. Other helpers pick lazily loaded resource
 * symbols by geometry type, and static factories build the graphic or location result subclasses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
  abstract class PlaceFinderResultViewModel : ViewModel
  {
    private Symbol _markerSymbol;
    private Symbol _lineSymbol;
    private Symbol _fillSymbol;

    protected PlaceFinderResultViewModel(PlaceFinderViewModel placeFinder)
    {
      PlaceFinder = placeFinder;
    }

    public PlaceFinderViewModel PlaceFinder { get; private set; }

    public string DisplayName { get; protected set; }
    public string Description { get; protected set; }
    public Graphic PushpinGraphic { get; set; }
    public Graphic Feature { get; protected set; }

    public abstract Task<Envelope> GetExtent();

    public abstract Task<MapPoint> GetCenter();

    public void HidePopup()
    {
      this.PlaceFinder.HideResultPopup();
    }

    /// <summary>
    /// Returns null unless all four bounding-box attributes are present and non-empty; the values
    /// are taken as WGS84 coordinates and projected to outSpatialReference, and a projection result
    /// that is not an Envelope also yields null.
    /// </summary>
    protected async Task<Envelope> CalculateExtent(IDictionary<string, object> attributes, SpatialReference outSpatialReference)
    {
      var hasExtent = (
        attributes != null
        && attributes.ContainsKey(LocatorService.XminField)
        && !string.IsNullOrEmpty(Convert.ToString(attributes[LocatorService.XminField]))
        && attributes.ContainsKey(LocatorService.XmaxField)
        && !string.IsNullOrEmpty(Convert.ToString(attributes[LocatorService.XmaxField]))
        && attributes.ContainsKey(LocatorService.YminField)
        && !string.IsNullOrEmpty(Convert.ToString(attributes[LocatorService.YminField]))
        && attributes.ContainsKey(LocatorService.YmaxField)
        && !string.IsNullOrEmpty(Convert.ToString(attributes[LocatorService.YmaxField]))
      );
      if (!hasExtent)
      {
        return null;
      }

      var xMin = Convert.ToDouble(attributes[LocatorService.XminField]);
      var xMax = Convert.ToDouble(attributes[LocatorService.XmaxField]);
      var yMin = Convert.ToDouble(attributes[LocatorService.YminField]);
      var yMax = Convert.ToDouble(attributes[LocatorService.YmaxField]);

      var wgs84Extent = new Envelope(xMin, yMin, xMax, yMax) { SpatialReference = PlaceFinder.Wgs84SpatialReference };

      var projectedExtent = await GeometryService.ProjectEnvelope(wgs84Extent, outSpatialReference);

      return projectedExtent as Envelope;
    }

    protected async Task<Envelope> GetZoomExtent(Envelope extent)
    {
      if (extent == null)
      {
        return null;
      }

      // Projects into the place finder's spatial reference first, so the width test and padding
      // below are in map units.
      var projectedExtent = await GeometryService.ProjectEnvelope(extent, PlaceFinder.SpatialReference);
      extent = projectedExtent as Envelope;

      // An extent with width is scaled by 1.1 around its center, so a 100-unit-wide extent becomes
      // about 110 wide.
      if (extent.Width > 0)
      {
        return extent.Expand(1.1);
      }

      // A zero-width extent, such as a point, is instead centered on its corner and sized to a
      // third of the current map view: a 600 by 300 map extent gives padding of 100 by 50 and a
      // 200 by 100 box.
      var xPadding = PlaceFinder.MapWidget.Map.Extent.Width / 6;
      var yPadding = PlaceFinder.MapWidget.Map.Extent.Height / 6;
      var expandedExtent = new Envelope(extent.XMin - xPadding, extent.YMin - yPadding, extent.XMin + xPadding, extent.YMin + yPadding) { SpatialReference = PlaceFinder.SpatialReference };
      return expandedExtent;
    }

    /// <summary>
    /// Polygons map to the fill symbol, polylines to the line symbol, and every other geometry,
    /// including null, to the marker symbol.
    /// </summary>
    protected Symbol GetDefaultSymbol(Geometry geometry)
    {
      if (geometry is Polygon)
      {
        return FeatureFillSymbol;
      }
      if (geometry is Polyline)
      {
        return FeatureLineSymbol;
      }

      return FeatureMarkerSymbol;
    }

    /// <summary>
    /// Each symbol getter loads its resource entry once and caches it per instance; while
    /// Application.Current is null it returns null without caching, so a later call can still load
    /// it.
    /// </summary>
    private Symbol FeatureMarkerSymbol
    {
      get
      {
        if ((_markerSymbol == null) && (Application.Current != null))
          _markerSymbol = AppResources.Dictionary["QueryResultMarkerSymbol"] as Symbol;

        return _markerSymbol;
      }
    }
    private Symbol FeatureLineSymbol
    {
      get
      {
        if ((_lineSymbol == null) && (Application.Current != null))
          _lineSymbol = AppResources.Dictionary["QueryResultLineSymbol"] as Symbol;

        return _lineSymbol;
      }
    }
    private Symbol FeatureFillSymbol
    {
      get
      {
        if ((_fillSymbol == null) && (Application.Current != null))
          _fillSymbol = AppResources.Dictionary["QueryResultFillSymbol"] as Symbol;

        return _fillSymbol;
      }
    }
    public static PlaceFinderGraphicResultViewModel FromGraphic(PlaceFinderViewModel owner, string displayName, string description, Graphic feature)
    {
      return new PlaceFinderGraphicResultViewModel(owner, displayName, description, feature);
    }

    public static PlaceFinderGraphicResultViewModel FromPoint(PlaceFinderViewModel owner, MapPoint location,
                                                              string displayName, string description)
    {
      return new PlaceFinderGraphicResultViewModel(owner, location, displayName, description);
    }

    /// <summary>
    /// Address candidates and locator locations both become PlaceFinderLocationResultViewModel;
    /// FromLocation passes a null location when the graphic's geometry is not a MapPoint.
    /// </summary>
    public static PlaceFinderLocationResultViewModel FromAddressCandidate(PlaceFinderViewModel owner, ESRI.ArcGIS.Client.Tasks.AddressCandidate addressCandidate)
    {
      return new PlaceFinderLocationResultViewModel(owner, addressCandidate.Address, addressCandidate.Location, addressCandidate.Attributes);
    }

    public static PlaceFinderLocationResultViewModel FromLocation(PlaceFinderViewModel owner, ESRI.ArcGIS.Client.Tasks.Location location)
    {
      return new PlaceFinderLocationResultViewModel(owner, location.Name, location.Graphic.Geometry as MapPoint, location.Graphic.Attributes);
    }

    /// <summary>
    /// Exposes the runtime subclass rather than the declared base type.
    /// </summary>
    public Type Type
    {
      get { return this.GetType(); }
    }
  }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
    /// <summary>
    /// A place a locator found: its name, location, and the score, rank and extent the locator
    /// gave in the attributes.
    /// </summary>
    internal class PlaceFinderLocationResultViewModel : PlaceFinderResultViewModel
    {
        private readonly MapPoint _location;
        private readonly IDictionary<string, object> _attributes;
        private Envelope _extent;

        public PlaceFinderLocationResultViewModel(PlaceFinderViewModel placeFinder, string name, MapPoint location, IDictionary<string, object> attributes)
            : base(placeFinder)
        {
            DisplayName = name;
            _location = location;
            _attributes = attributes;
            Score = GetNumber(LocatorService.ScoreField) ?? 0;
            Rank = GetNumber(LocatorService.RankField);
        }

        public double Score { get; private set; }

        public double? Rank { get; private set; }

        private double? GetNumber(string field)
        {
            object value;
            if (_attributes == null || !_attributes.TryGetValue(field, out value) || value == null || value.ToString() == "")
                return null;
            return Convert.ToDouble(value);
        }

        /// <summary>
        /// The extent the locator gave, in the map's spatial reference, else a box around the
        /// location.
        /// </summary>
        public override async Task<Envelope> GetExtent()
        {
            if (_extent == null)
                _extent = await CalculateExtent(_attributes, PlaceFinder.SpatialReference);
            return _extent ?? await GetZoomExtent(_location.Extent);
        }

        public override async Task<MapPoint> GetCenter()
        {
            return await GeometryService.Project(_location, PlaceFinder.SpatialReference) as MapPoint;
        }
    }
}

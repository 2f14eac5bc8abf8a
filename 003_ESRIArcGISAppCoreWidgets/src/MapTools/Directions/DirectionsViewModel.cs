/*
 * Keeps the route's endpoints and solves again each time either one is set. Solve clears the
 * previous result, then returns early until both points and a route service URL exist; otherwise
 * it asks the route service for directions in the tool's distance units. Directions go into an
 * observable list for display, route lines are drawn on a feedback layer created lazily on the
 * map, and failures set Error. Deactivate removes that layer and forgets it, so the next solve
 * creates a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions.Config;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions
{
    /// <summary>
    /// The directions map tool: opens the directions toolbar on the map, keeps the route's start and end,
    /// and solves the route between them through the portal's route service.
    /// </summary>
    internal class DirectionsViewModel : MapToolViewModel
    {
        private MapPoint _from;
        private MapPoint _to;
        private string _error;
        /// <summary>
        /// Created when the first route is drawn and removed in Deactivate; null means no layer is
        /// on the map.
        /// </summary>
        private GraphicsLayer _routeLayer;

        public DirectionsViewModel(MapWidgetViewModel mapWidget, DirectionsTool tool)
            : base(mapWidget, tool)
        {
            Directions = new ObservableCollection<Graphic>();
        }

        public MapPoint From
        {
            get { return _from; }
            private set { SetProperty(ref _from, value, "From"); }
        }

        public MapPoint To
        {
            get { return _to; }
            private set { SetProperty(ref _to, value, "To"); }
        }

        /// <summary>
        /// The route's directions: each has the attributes "text" and "length" (in DistanceUnits).
        /// </summary>
        public ObservableCollection<Graphic> Directions { get; private set; }

        /// <summary>
        /// Read from the tool on every access, so it always matches the tool's current setting.
        /// </summary>
        public DistanceUnits DistanceUnits
        {
            get { return ((DirectionsTool)Tool).DistanceUnits; }
        }

        public string Error
        {
            get { return _error; }
            private set { SetProperty(ref _error, value, "Error"); }
        }

        public void GetDirections()
        {
            // Replaces the map's toolbar only when it is not already a directions toolbar, so
            // pressing again keeps the existing one.
            if (!(MapWidget.Toolbar is DirectionsToolbarViewModel))
                MapWidget.Toolbar = new DirectionsToolbarViewModel(MapWidget, (DirectionsTool)Tool);
        }

        /// <summary>
        /// Each setter re-solves. The returned Task completes when the solve ends; with only one
        /// point set, it completes at once with nothing shown.
        /// </summary>
        public Task SetFromLocation(MapPoint location)
        {
            From = location;
            return Solve();
        }

        public Task SetToLocation(MapPoint location)
        {
            To = location;
            return Solve();
        }

        /// <summary>
        /// Clears the route and its directions; the start and end stay.
        /// </summary>
        public void ClearResult()
        {
            Directions.Clear();
            Error = null;
            // Before the first route is drawn there is no layer to clear.
            if (_routeLayer != null)
                _routeLayer.Graphics.Clear();
        }

        private async Task Solve()
        {
            // Clearing first means a stale route never stays visible after either endpoint moves,
            // even when the new solve is skipped or fails.
            ClearResult();
            // With one endpoint missing, such as only From set, nothing is requested: the list
            // stays empty and Error stays null.
            if (From == null || To == null || string.IsNullOrEmpty(Portal.RouteServiceUrl))
                return;
            // The stops go in From-then-To order. Lengths come back in miles only for
            // DistanceUnits.Miles and in kilometres for any other unit, and results use From's
            // spatial reference.
            var parameters = new RouteParameters
            {
                Stops = new[] { new Graphic { Geometry = From }, new Graphic { Geometry = To } },
                ReturnDirections = true,
                DirectionsLengthUnits = DistanceUnits == DistanceUnits.Miles ? esriUnits.esriMiles : esriUnits.esriKilometers,
                OutSpatialReference = From.SpatialReference
            };
            try
            {
                // Awaited on the caller's context, so when Solve starts on the UI thread, the
                // collection and property updates after it run there too.
                var result = await new RouteTask(Portal.RouteServiceUrl).SolveTaskAsync(parameters);
                // With several directions sets, their graphics are appended one after another into
                // one list.
                foreach (var directions in result.Directions)
                    foreach (var direction in directions.Graphics)
                        Directions.Add(direction);
                // Without a map widget the directions are still listed, but no route line is
                // drawn.
                if (MapWidget != null)
                    ShowRoute(result.Routes);
            }
            catch (Exception ex)
            {
                // A refused solve or an unreachable service: the answer's message is shown.
                Error = ex.Message;
            }
        }

        private void ShowRoute(IEnumerable<Graphic> routes)
        {
            // The layer is made once and reused; ClearResult empties it before each new route is
            // added.
            if (_routeLayer == null)
                _routeLayer = MappingUtils.CreateFeedbackLayer(MapWidget.Map, null);
            foreach (var route in routes)
            {
                // Each route uses the shared HighlightLineSymbol resource; if that entry is not a
                // Symbol, the as cast gives null.
                route.Symbol = AppResources.Dictionary["HighlightLineSymbol"] as Symbol;
                _routeLayer.Graphics.Add(route);
            }
        }

        /// <summary>
        /// Removes the feedback layer before base deactivation and nulls the field, so ShowRoute
        /// builds a new one next time. The endpoints and the directions list are kept.
        /// </summary>
        public override void Deactivate()
        {
            if (_routeLayer != null)
                MapWidget.Map.Layers.Remove(_routeLayer);
            _routeLayer = null;
            base.Deactivate();
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        /// <summary>
        /// Only an explicit true dialog result counts as configured; a null or false result returns
        /// false.
        /// </summary>
        public override bool Configure(ViewModel owner)
        {
            var result = DialogManager.ShowDialog(new DirectionsDialogViewModel((DirectionsTool)Tool), owner);
            return result.HasValue && result.Value;
        }
    }
}

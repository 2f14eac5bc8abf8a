/*
 * Starts directions from the center of the one selected feature. CanExecute requires exactly one
 * feature, a route service URL and a map widget for the data source. On an Online portal at
 * version 2.3 or lower, it also requires a directions tool in the map's default toolbar. Execute
 * reuses that tool or creates one, switches the map to a directions toolbar, starts directions and
 * then sets the origin.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
    internal class DirectionsFromActionViewModel : FeatureActionViewModel
    {
        #region Constructors

        public DirectionsFromActionViewModel(DirectionsFromAction action)
            : base(action)
        {
        }
        #endregion

        #region Override FeatureActionViewModel

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features)
        {
            if (features.Count != 1 || string.IsNullOrEmpty(Portal.RouteServiceUrl))
            {
                return false;
            }

            MapWidgetViewModel mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
            {
                return false;
            }

            // For example, Online at 2.3 needs an existing directions tool, while Online at 2.4 or
            // any other portal mode is allowed.
            if (Portal.Instance.ArcGISPortalInfo.PortalMode == Client.Portal.PortalMode.Online && Portal.CurrentVersion <= new Version(2, 3))
            {
                foreach (var item in mapWidget.DefaultToolbar.Tools)
                {
                    if (item is DirectionsViewModel)
                        return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features)
        {
            if (features.Count != 1)
            {
                return;
            }

            // Takes the first DirectionsViewModel found in the default toolbar.
            DirectionsViewModel directionsTool = null;
            MapWidgetViewModel mapWidget = MapWidgetViewModel.Find(dataSource);
            foreach (var item in mapWidget.DefaultToolbar.Tools)
            {
                directionsTool = item as DirectionsViewModel;
                if (directionsTool != null)
                    break;
            }

            // Without an existing tool, a new one is built for this map, so Execute still works
            // where CanExecute skipped the toolbar check.
            if (directionsTool == null)
                directionsTool = new DirectionsViewModel(mapWidget, new DirectionsTool());

            // The map's toolbar is replaced before GetDirections, and the cast below depends on
            // this assignment.
            mapWidget.Toolbar = new DirectionsToolbarViewModel(mapWidget, directionsTool.Tool as DirectionsTool);

            directionsTool.GetDirections();
            {
                var directionsToolbar = mapWidget.Toolbar as DirectionsToolbarViewModel;
                // Earlier results are cleared before the new origin is set.
                directionsToolbar.ClearResult();
                // Uses the center of the feature's extent, so a line with extent (0,0)-(10,4)
                // yields (5,2).
                directionsToolbar.SetFromLocation(features[0].Geometry.Extent.GetCenter());
            }
        }
        #endregion

    }
}

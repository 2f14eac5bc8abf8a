/*
 * Lists every CoordinateNotationType as a checkable item, ticked when the tool already includes
 * it. Ok writes the ticked items back to the tool as a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.Config
{
    /// <summary>
    /// Configuration dialog of the place finder: which coordinate notations a search text is
    /// parsed as. The tool changes only on OK.
    /// </summary>
    internal class PlaceFinderDialogViewModel : DialogViewModel
    {
        private readonly PlaceFinderTool _tool;

        public PlaceFinderDialogViewModel(MapWidgetViewModel mapWidget, PlaceFinderTool tool)
        {
            _tool = tool;
            // A null setting on the tool is read as none included, so every item starts unticked.
            var included = tool.CoordinateNotations ?? new List<CoordinateNotationType>();
            CoordinateNotations = Enum.GetValues(typeof(CoordinateNotationType)).Cast<CoordinateNotationType>()
                .Select(n => new CoordinateNotationItemViewModel(n, included.Contains(n))).ToList();
        }

        public IList<CoordinateNotationItemViewModel> CoordinateNotations { get; private set; }

        public override void Ok()
        {
            // Written in enum order, whatever order the tool's list had; ticking none stores an
            // empty list, not null. Only Ok writes to the tool here.
            _tool.CoordinateNotations = CoordinateNotations.Where(n => n.IsIncluded).Select(n => n.NotationType).ToList();
            base.Ok();
        }
    }
}

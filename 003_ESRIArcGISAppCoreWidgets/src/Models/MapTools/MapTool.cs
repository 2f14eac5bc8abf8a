/*
 * The abstract base of every map tool: it makes tools observable and saves each tool's Type under
 * the name type. The KnownType list lets a serializer rebuild each listed concrete tool from saved
 * data, so a new tool class must be listed here.
 */
using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    [KnownType(typeof(PlaceFinderTool))]
    [KnownType(typeof(BasemapGalleryTool))]
    [KnownType(typeof(DirectionsTool))]
    [KnownType(typeof(MeasureTool))]
    [KnownType(typeof(SelectTool))]
    [KnownType(typeof(ClearSelectionTool))]
    [KnownType(typeof(LinkExtentsTool))]
    [KnownType(typeof(LayerFilteringTool))]
    [KnownType(typeof(MapContentsTool))]
    [KnownType(typeof(CustomTool))]
    [KnownType(typeof(BookmarksTool))]
    [KnownType(typeof(AddinTool))]
    abstract class MapTool : Observable
   {
        [DataMember(Name="type")]
        public MapToolType Type { get; protected set; }

        protected MapTool()
        {

        }
    }
}

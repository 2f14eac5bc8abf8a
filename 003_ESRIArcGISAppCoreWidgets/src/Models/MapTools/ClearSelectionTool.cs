using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Selection-clearing tool; only its type name appears in saved settings, it carries no extra
    /// fields.
    /// This tool has no settings beyond its Type. The DataContract name is the key used in saved
    /// tool lists.
    /// </summary>
    [DataContract(Name = "clearSelectionTool")]
    [ExportMapTool(DisplayName = "ClearSelection", Description = "ClearSelectionDescription", ImagePath = "SelectionClearSelected16.png")]
    class ClearSelectionTool : MapTool
    {
        public ClearSelectionTool()
        {
            // This Type value is what identifies the tool after it is deserialized.
            Type = MapToolType.ClearSelectionTool;
        }
    }
}

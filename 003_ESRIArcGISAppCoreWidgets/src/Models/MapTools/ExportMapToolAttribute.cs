/*
 * Marks a class for MEF export as a map tool under a fixed contract name, and adds no metadata of
 * its own.
 */
using System;
using System.ComponentModel.Composition;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal class ExportMapToolAttribute : ExportDisplayAttribute
    {
        public ExportMapToolAttribute()
            : base("ESRI.ArcGIS.OperationsDashboard.MapTool")
        {
        }
    }
}

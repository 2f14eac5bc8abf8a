/*
 * Marks a class for export as a widget under a fixed contract name. Its flags become MEF metadata
 * saying whether the widget needs or supplies a data source, is a singleton, or needs a map.
 */
using System;
using System.ComponentModel.Composition;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal class ExportWidgetAttribute : ExportDisplayAttribute
    {
        public ExportWidgetAttribute()
            : base("ESRI.ArcGIS.OperationsDashboard.Widget")
        {
        }

        public bool DataSourceRequired { get; set; }

        public bool DataSourceProvider { get; set; }

        public bool IsSingleton { get; set; }

        public bool MapRequired { get; set; }
    }
}

/*
 * Lists the kinds of data sources. Each kind carries an EnumMember string, such as
 * "featureLayerDataSource" for FeatureLayer. Serializers that honor EnumMember write that string
 * instead of the member name, so editing a string changes the serialized form.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Defines the kinds of data sources
    /// </summary>
    public enum DataSourceType
    {
        [EnumMember(Value = "featureLayerDataSource")]
        FeatureLayer,
        [EnumMember(Value = "dynamicMapServiceDataSource")]
        DynamicMapServiceLayer,
        [EnumMember(Value = "selectionDataSource")]
        Selection,
        [EnumMember(Value = "featureServiceDataSource")]
        FeatureService,
        [EnumMember(Value = "filteredFeatureLayerDataSource")]
        FilteredFeatureLayer,
        [EnumMember(Value = "widgetDataSource")]
        Widget,
        [EnumMember(Value = "queryWidgetDataSource")]
        QueryWidget
    }
}

namespace ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models
{
    // Type of a web map search field.
    public enum FieldType
    {
        Text
    }
}

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // One part of a multipart/form-data post: a form value, or a file when Filename is set
    // (Value is then the file's Stream and Type its content type).
    internal class HttpContentItem
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string Filename { get; set; }
        public string Type { get; set; }
    }
}

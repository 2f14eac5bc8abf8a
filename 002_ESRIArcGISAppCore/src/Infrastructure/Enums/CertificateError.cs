namespace ESRI.ArcGIS.AppCore.Infrastructure.Enums
{
    // The browser's certificate status, as the script handler receives it.
    public enum CertificateError
    {
    }
}

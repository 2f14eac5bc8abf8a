namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    public enum PortalAuthentication
    {
        Auto,
        Token,
        OAuth2,
        Certificate,
        NetworkHttp,
        NetworkIWA,
        NetworkUsername,
        IntegratedWindows,
        // What a secured service asks for: a token, or network credentials.
        Required = Token,
        OptionalNeedIntegratedAuth = NetworkHttp,
        // The names the settings use for the same modes ("networkHttp", "networkIwa", none given).
        NetworkBasic = NetworkHttp,
        NetworkWindows = NetworkIWA,
        Windows = Auto
    }
}

using System.Net;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using Credential = ESRI.ArcGIS.Client.IdentityManager.Credential;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    public static partial class Portal
    {
        // Keeps a network credential in the vault under the key of its server's url.
        private static void SaveCredential(ICredentials credentials, string url, bool portalUserContext = false)
        {
            var networkCredential = credentials as NetworkCredential;
            if (networkCredential != null)
                CredentialManager.SaveCredential(GetCredentialManagerKey(url, portalUserContext), networkCredential, ClientAppType);
        }

        // Keeps the user name and password of a credential in the vault, under the Windows user's
        // key or, with portalUserContext, the portal user's.
        internal static void SaveCredential(this Credential credential, bool portalUserContext = false)
        {
            var url = credential.ServerInfo != null ? credential.ServerInfo.ServerUrl : credential.Url;
            SaveCredential(credential.Credentials ?? new NetworkCredential(credential.UserName, credential.Password, credential.UserDomain), url, portalUserContext);
        }
    }
}

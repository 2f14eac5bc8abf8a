// Stand-in for the mapping runtime's identity manager, licence check and web client: no token service answers; the web client makes plain HTTP requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.Client
{
    // The options type sits in a base so that IdentityManager can also have a property of the same name.
    public abstract class IdentityManagerOptions
    {
        public class GenerateTokenOptions
        {
            public string Referer { get; set; }
            public long TokenValidity { get; set; }
            public IdentityManager.TokenAuthenticationType TokenAuthenticationType { get; set; }
        }
    }

    public sealed class IdentityManager : IdentityManagerOptions
    {
        public enum AuthenticationType { Token, Certificate, NetworkCredential }
        public enum TokenAuthenticationType { ArcGISToken, OAuthAuthorize }

        public interface IOAuthAuthorize
        {
            Task<IDictionary<string, string>> AuthorizeAsync(string serviceUri, string authorizeUri, string callbackUri);
        }

        public class ServerInfo
        {
            public ServerInfo() { }
            public ServerInfo(string serverUrl, bool isTokenBasedSecurity) { ServerUrl = serverUrl; IsTokenBasedSecurity = isTokenBasedSecurity; }
            public string ServerUrl { get; set; }
            public string TokenServiceUrl { get; set; }
            public string OwningSystemUrl { get; set; }
            public bool IsTokenBasedSecurity { get; set; }
        }

        public class Credential
        {
            public string Url { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public SecureString SecurePassword { get; set; }
            public string UserDomain { get; set; }
            public string Token { get; set; }
            public DateTime? ValidUntil { get; set; }
            public ICredentials Credentials { get; set; }
            public X509Certificate ClientCertificate { get; set; }
            public ServerInfo ServerInfo { get; set; }
            public Task InitializeAsync(string url, GenerateTokenOptions options) { Url = url; return Task.FromResult(0); }
            public static implicit operator Credential(NetworkCredential credential) => credential == null ? null
                : new Credential { Credentials = credential, UserName = credential.UserName, Password = credential.Password, UserDomain = credential.Domain, SecurePassword = credential.SecurePassword };
        }

        public class CredentialRequestInfos
        {
            public string Url { get; set; }
            public AuthenticationType AuthenticationType { get; set; }
            public ServerInfo ServerInfo { get; set; }
        }

        public class CredentialOptions
        {
            public bool RequestFreshCredential { get; set; }
        }

        public class OAuthClientInfo
        {
            public string ClientId { get; set; }
            public string RedirectUri { get; set; }
            public string PortalUrl { get; set; }
            public IOAuthAuthorize OAuthAuthorize { get; set; }
        }

        public class OAuthResponse
        {
            public string Username { get; set; }
            public string RefreshToken { get; set; }
            public long ExpiresIn { get; set; }
        }

        public class OAuthChallengeEventArgs : EventArgs
        {
            public string Url { get; set; }
            public string RedirectUri { get; set; }
            public string ClientId { get; set; }
        }

        public static IdentityManager Current { get; } = new IdentityManager();
        public Action<CredentialRequestInfos, Action<Credential, Exception>, GenerateTokenOptions> ChallengeMethodEx { get; set; }
        public CredentialOptions RefreshCredentialOptions { get; set; }
        public GenerateTokenOptions GenerateTokenOptions { get; set; }
        public event EventHandler<OAuthChallengeEventArgs> OAuthChallenge;

        // No credential is ever obtained here (no token service answers), so none is held.
        public void RemoveCredential(Credential credential) { }
        public Credential FindCredential(ServerInfo serverInfo) => null;
        public Credential FindChallenge(ServerInfo serverInfo) => new Credential { ServerInfo = serverInfo, Url = serverInfo?.ServerUrl };
        public string GetAuthenticationType(string url) => null;
        public Task<ServerInfo> GetServerInfoAsync(string url) => Task.FromResult(new ServerInfo(url, false) { TokenServiceUrl = url, OwningSystemUrl = url });
        public Task<Credential> GetCredentialAsync(ServerInfo serverInfo, bool useOAuth, GenerateTokenOptions options = null) => Task.FromResult<Credential>(null);
        public Task<Credential> GetCredentialTaskAsync(CredentialRequestInfos infos, bool useOAuth, GenerateTokenOptions options) => Task.FromResult<Credential>(null);
        public Task<Credential> GenerateCredentialAsync(string userName, string password, string url, GenerateTokenOptions options) => Task.FromResult<Credential>(null);
        public Task<Credential> GenerateCredentialTaskAsync(string url, string userName, string password, GenerateTokenOptions options) => Task.FromResult<Credential>(null);
        public Task<OAuthResponse> GenerateCredentialWithOAuthAsync(OAuthClientInfo info) => Task.FromResult<OAuthResponse>(null);
    }

    public static class ArcGISRuntime
    {
        public static void SetLicense(string licenseString) => throw new ArgumentException("Invalid license string.", nameof(licenseString));
    }

    public class ArcGISWebClient
    {
        public static RequestCachePolicy DefaultCachePolicy { get; set; }
        public X509Certificate ClientCertificate { get; set; }
        public event EventHandler<DownloadStringCompletedEventArgs> DownloadStringCompleted;

        WebRequest Create(Uri uri)
        {
            var request = WebRequest.Create(uri);
            if (DefaultCachePolicy != null) request.CachePolicy = DefaultCachePolicy;
            if (ClientCertificate != null && request is HttpWebRequest http) http.ClientCertificates.Add(ClientCertificate);
            return request;
        }

        public async Task<Stream> OpenReadTaskAsync(Uri uri)
        {
            var response = await Create(uri).GetResponseAsync().ConfigureAwait(false);
            return response.GetResponseStream();
        }

        public async Task<string> DownloadStringTaskAsync(Uri uri)
        {
            using (var reader = new StreamReader(await OpenReadTaskAsync(uri).ConfigureAwait(false)))
                return await reader.ReadToEndAsync().ConfigureAwait(false);
        }

        public async void DownloadStringAsync(Uri uri)
        {
            string result = null; Exception error = null;
            try { result = await DownloadStringTaskAsync(uri); }
            catch (Exception ex) { error = ex; }
            DownloadStringCompleted?.Invoke(this, new DownloadStringCompletedEventArgs(result, error));
        }

        public class DownloadStringCompletedEventArgs : EventArgs
        {
            public DownloadStringCompletedEventArgs(string result, Exception error) { Result = result; Error = error; }
            public string Result { get; }
            public Exception Error { get; }
        }
    }
}

// Stand-in for the mapping runtime's identity manager, licence check, web client and the REST requests its clients send:
// tokens come from the server's generateToken, the credentials obtained are held for their server; the web client makes plain HTTP requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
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
            // Asks the identity manager's challenge for this url and takes the credential it gives.
            public async Task InitializeAsync(string url, GenerateTokenOptions options)
            {
                Url = url;
                var credential = await Current.GetCredentialTaskAsync(new CredentialRequestInfos { Url = url, AuthenticationType = AuthenticationType.Token, ServerInfo = ServerInfo }, false, options).ConfigureAwait(false);
                Token = credential.Token; ValidUntil = credential.ValidUntil; UserName = credential.UserName; Credentials = credential.Credentials;
            }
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

        readonly List<Credential> _credentials = new List<Credential>();

        static string Authority(string url) => Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.Authority.ToLowerInvariant() : null;

        // The credential obtained for the server of the url (same host and port), if any.
        internal Credential CredentialFor(string url)
        {
            var authority = Authority(url);
            lock (_credentials)
                return _credentials.LastOrDefault(c => authority != null && (Authority(c.Url) == authority || Authority(c.ServerInfo?.ServerUrl) == authority));
        }

        Credential Hold(Credential credential)
        {
            if (credential != null)
                lock (_credentials) { _credentials.Remove(credential); _credentials.Add(credential); }
            return credential;
        }

        public void RemoveCredential(Credential credential) { lock (_credentials) _credentials.Remove(credential); }
        public Credential FindCredential(ServerInfo serverInfo) => CredentialFor(serverInfo?.ServerUrl);
        public Credential FindChallenge(ServerInfo serverInfo) => new Credential { ServerInfo = serverInfo, Url = serverInfo?.ServerUrl };
        public string GetAuthenticationType(string url) => null;

        // The server's rest/info: its token service and owning system.
        public async Task<ServerInfo> GetServerInfoAsync(string url)
        {
            var restRoot = Rest.RestRoot(url);
            var info = await Rest.Json(restRoot + "/info", null, false, "", CancellationToken.None).ConfigureAwait(false);
            var authInfo = info.Obj("authInfo");
            return new ServerInfo(url, authInfo.Bool("isTokenBasedSecurity") ?? true)
            {
                TokenServiceUrl = authInfo.Str("tokenServicesUrl") ?? restRoot + "/generateToken",
                OwningSystemUrl = info.Str("owningSystemUrl") ?? Rest.Root(url),
            };
        }

        // The challenge handler gives the credential; without one, only a credential already held serves.
        public async Task<Credential> GetCredentialTaskAsync(CredentialRequestInfos infos, bool useOAuth, GenerateTokenOptions options)
        {
            if (ChallengeMethodEx == null)
                return await GetCredentialAsync(infos.ServerInfo ?? new ServerInfo(infos.Url, true), useOAuth, options).ConfigureAwait(false);
            if (infos.ServerInfo == null)
                infos.ServerInfo = await GetServerInfoAsync(infos.Url).ConfigureAwait(false);
            var tcs = new TaskCompletionSource<Credential>();
            var challenge = ChallengeMethodEx;
            OnUiThread(() => challenge(infos, (credential, error) => { if (error != null) tcs.TrySetException(error); else tcs.TrySetResult(credential); }, options));
            var answer = await tcs.Task.ConfigureAwait(false);
            if (answer == null)
                throw new InvalidOperationException("No credential for " + infos.Url);
            return Hold(answer);
        }

        public Task<Credential> GetCredentialAsync(ServerInfo serverInfo, bool useOAuth, GenerateTokenOptions options = null)
        {
            var credential = FindCredential(serverInfo);
            return credential != null ? Task.FromResult(credential) : Task.FromException<Credential>(new InvalidOperationException("No credential for " + serverInfo?.ServerUrl));
        }

        // Posts the name and password to the token service (the url itself when it is one) and reads the token and its expiry.
        public async Task<Credential> GenerateCredentialTaskAsync(string url, string userName, string password, GenerateTokenOptions options)
        {
            var serverInfo = url.TrimEnd('/').EndsWith("generateToken", StringComparison.OrdinalIgnoreCase) ? new ServerInfo(url, true) { TokenServiceUrl = url } : await GetServerInfoAsync(url).ConfigureAwait(false);
            var parameters = new Dictionary<string, string> { { "username", userName }, { "password", password } };
            if (!string.IsNullOrEmpty(options?.Referer)) parameters["referer"] = options.Referer; else parameters["client"] = "requestip";
            if (options != null && options.TokenValidity > 0) parameters["expiration"] = options.TokenValidity.ToString(CultureInfo.InvariantCulture);
            var answer = await Rest.Json(serverInfo.TokenServiceUrl, parameters, true, "", CancellationToken.None).ConfigureAwait(false);
            var token = answer.Str("token");
            if (string.IsNullOrEmpty(token))
                throw new InvalidOperationException("The token service gave no token.");
            var expires = answer.Num("expires");
            return Hold(new Credential
            {
                Url = url, UserName = userName, Password = password, SecurePassword = ToSecure(password), Token = token, ServerInfo = serverInfo,
                ValidUntil = expires > 0 ? Rest.Epoch.AddMilliseconds(expires) : (DateTime?)null,
            });
        }

        // The callback-era form: a refused name or password gives no credential, as its callers test.
        public async Task<Credential> GenerateCredentialAsync(string userName, string password, string url, GenerateTokenOptions options)
        {
            try { return await GenerateCredentialTaskAsync(url, userName, password, options).ConfigureAwait(false); }
            catch (ServerException) { return null; }
        }

        // OAuth: the authorizer the caller gives obtains the code, the portal's oauth2/token changes it for tokens.
        public async Task<OAuthResponse> GenerateCredentialWithOAuthAsync(OAuthClientInfo info)
        {
            var sharing = Rest.RestRoot(info.PortalUrl);
            if (info.OAuthAuthorize == null)
                throw new InvalidOperationException("No OAuth authorization for " + info.PortalUrl);
            var authorize = sharing + "/oauth2/authorize?client_id=" + Uri.EscapeDataString(info.ClientId ?? "") + "&response_type=code&redirect_uri=" + Uri.EscapeDataString(info.RedirectUri ?? "");
            var answer = await info.OAuthAuthorize.AuthorizeAsync(sharing, authorize, info.RedirectUri).ConfigureAwait(false);
            if (answer == null || !answer.TryGetValue("code", out var code))
                throw new InvalidOperationException(answer != null && answer.TryGetValue("error_description", out var e) ? e : "The user denied your request.");
            var token = await Rest.Json(sharing + "/oauth2/token", new Dictionary<string, string>
            {
                { "client_id", info.ClientId }, { "grant_type", "authorization_code" }, { "code", code }, { "redirect_uri", info.RedirectUri }
            }, true, "", CancellationToken.None).ConfigureAwait(false);
            var expiresIn = (long)token.Num("expires_in");
            Hold(new Credential { Url = info.PortalUrl, UserName = token.Str("username"), Token = token.Str("access_token"), ValidUntil = DateTime.UtcNow.AddSeconds(expiresIn) });
            return new OAuthResponse { Username = token.Str("username"), RefreshToken = token.Str("refresh_token"), ExpiresIn = expiresIn };
        }

        // A challenge asks the user, so it runs on the program's UI thread when there is one.
        static void OnUiThread(Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess()) dispatcher.BeginInvoke(action);
            else action();
        }

        static SecureString ToSecure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text ?? "") secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }

    public static class ArcGISRuntime
    {
        /// <summary>
        /// Every licence string, valid or not, throws here; the runtime accepts a valid licence
        /// string and licenses the program with it.
        /// </summary>
        public static void SetLicense(string licenseString) => throw new ArgumentException("Invalid license string.", nameof(licenseString));
    }

    public class ArcGISWebClient
    {
        public static RequestCachePolicy DefaultCachePolicy { get; set; }
        public X509Certificate ClientCertificate { get; set; }
        public event EventHandler<DownloadStringCompletedEventArgs> DownloadStringCompleted;

        // The request carries the credential held for the url's server, as the runtime's other clients' requests do.
        WebRequest Create(Uri uri)
        {
            var held = IdentityManager.Current.CredentialFor(uri.AbsoluteUri);
            if (!string.IsNullOrEmpty(held?.Token) && !uri.Query.Contains("token="))
                uri = new Uri(uri.AbsoluteUri + (uri.Query.Length > 0 ? "&" : "?") + "token=" + Uri.EscapeDataString(held.Token));
            var request = WebRequest.Create(uri);
            if (DefaultCachePolicy != null) request.CachePolicy = DefaultCachePolicy;
            if (held?.Credentials != null) request.Credentials = held.Credentials;
            var certificate = ClientCertificate ?? held?.ClientCertificate;
            if (certificate != null && request is HttpWebRequest http) http.ClientCertificates.Add(certificate);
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

        /// <summary>
        /// This stub only sends a GET of the uri as given, with no parameters, HTTP method or user
        /// state to pass; the runtime's DownloadStringAsync takes these as further arguments.
        /// </summary>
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

    // Reads of the json the servers answer with.
    static class JsonRead
    {
        public static IDictionary<string, object> Parse(string json) => Geometry.Geometry.Json.DeserializeObject(json) as IDictionary<string, object>;
        public static IDictionary<string, object> Obj(this IDictionary<string, object> d, string key) => d != null && d.TryGetValue(key, out var v) ? v as IDictionary<string, object> : null;
        public static IEnumerable<IDictionary<string, object>> List(this IDictionary<string, object> d, string key) =>
            d != null && d.TryGetValue(key, out var v) && v is IEnumerable e ? e.OfType<IDictionary<string, object>>() : Enumerable.Empty<IDictionary<string, object>>();
        public static IEnumerable<string> Strings(this IDictionary<string, object> d, string key) =>
            d != null && d.TryGetValue(key, out var v) && v is IEnumerable e && !(v is string) ? e.Cast<object>().Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)).ToList() : new List<string>();
        public static string Str(this IDictionary<string, object> d, string key) => d != null && d.TryGetValue(key, out var v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        public static double Num(this IDictionary<string, object> d, string key) => d != null && d.TryGetValue(key, out var v) && v != null ? Convert.ToDouble(v, CultureInfo.InvariantCulture) : 0;
        public static bool? Bool(this IDictionary<string, object> d, string key) => d != null && d.TryGetValue(key, out var v) && v is bool b ? b : (bool?)null;
    }

    // An error answer of a server: its {"error":{...}} or an HTTP error status.
    class ServerException : Exception
    {
        public ServerException(int code, string message, bool network = false) : base(message) { Code = code; Network = network; }
        public int Code { get; }
        // An HTTP 401 asking for network (Windows, basic) credentials.
        public bool Network { get; }
    }

    // The requests the runtime's clients send to the REST url they are given, with the token of the credential held for its server.
    static class Rest
    {
        internal static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Scheme, host and instance path of a portal or server url: what comes before its /sharing, /rest or /home.
        public static string Root(string url)
        {
            var uri = new Uri(url);
            var path = uri.AbsolutePath;
            var cut = new[] { "/sharing", "/rest/", "/home" }.Select(p => path.IndexOf(p, StringComparison.OrdinalIgnoreCase)).Where(i => i >= 0).DefaultIfEmpty(path.Length).Min();
            return uri.GetLeftPart(UriPartial.Authority) + path.Substring(0, cut).TrimEnd('/');
        }

        // The url's REST root: <server>/rest for a server's services, <portal>/sharing/rest otherwise.
        public static string RestRoot(string url)
        {
            var i = url.IndexOf("/rest/services", StringComparison.OrdinalIgnoreCase);
            return i >= 0 && url.IndexOf("/sharing", StringComparison.OrdinalIgnoreCase) < 0 ? url.Substring(0, i + 5) : Root(url) + "/sharing/rest";
        }

        // A json answer; token null takes the held credential's token and answers a "token required" with the identity manager's challenge, "" sends none.
        public static async Task<IDictionary<string, object>> Json(string url, IDictionary<string, string> parameters, bool post, string token, CancellationToken cancellationToken)
        {
            var all = new Dictionary<string, string>(parameters ?? new Dictionary<string, string>()) { ["f"] = "json" };
            try
            {
                return Read(await Text(url, all, post, token, cancellationToken).ConfigureAwait(false), url);
            }
            catch (ServerException e) when (token == null && (e.Code == 499 || e.Code == 498 || e.Network) && IdentityManager.Current.ChallengeMethodEx != null)
            {
                var type = e.Network ? IdentityManager.AuthenticationType.NetworkCredential : IdentityManager.AuthenticationType.Token;
                await IdentityManager.Current.GetCredentialTaskAsync(new IdentityManager.CredentialRequestInfos { Url = url, AuthenticationType = type }, false, IdentityManager.Current.GenerateTokenOptions).ConfigureAwait(false);
                return Read(await Text(url, all, post, null, cancellationToken).ConfigureAwait(false), url);
            }
        }

        static IDictionary<string, object> Read(string text, string url)
        {
            IDictionary<string, object> answer;
            try { answer = JsonRead.Parse(text); }
            catch (ArgumentException) { answer = null; }
            if (answer == null)
                throw new ServerException(0, "The answer of " + url + " is not json.");
            var error = answer.Obj("error");
            if (error != null)
                throw new ServerException((int)error.Num("code"), string.Join(" ", new[] { error.Str("message") }.Concat(error.Strings("details")).Where(m => !string.IsNullOrEmpty(m))));
            return answer;
        }

        // Data that is a server's error answer is that error.
        public static byte[] Data(byte[] bytes, string url)
        {
            var text = Encoding.UTF8.GetString(bytes).TrimStart();
            if (text.StartsWith("{") && text.Contains("\"error\""))
            {
                IDictionary<string, object> answer = null;
                try { answer = JsonRead.Parse(text); } catch (ArgumentException) { }
                if (answer.Obj("error") != null) Read(text, url);
            }
            return bytes;
        }

        public static async Task<string> Text(string url, IDictionary<string, string> parameters, bool post, string token, CancellationToken cancellationToken) =>
            Encoding.UTF8.GetString(await Bytes(url, parameters, post, token, cancellationToken).ConfigureAwait(false));

        public static async Task<byte[]> Bytes(string url, IDictionary<string, string> parameters, bool post, string token, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var held = token == null ? IdentityManager.Current.CredentialFor(url) : null;
            var all = new Dictionary<string, string>(parameters ?? new Dictionary<string, string>());
            var useToken = token ?? held?.Token;
            if (!string.IsNullOrEmpty(useToken)) all["token"] = useToken;
            var query = string.Join("&", all.Where(p => p.Value != null).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            var request = (HttpWebRequest)WebRequest.Create(post || query.Length == 0 ? url : url + (url.Contains("?") ? "&" : "?") + query);
            if (ArcGISWebClient.DefaultCachePolicy != null) request.CachePolicy = ArcGISWebClient.DefaultCachePolicy;
            if (held?.Credentials != null) request.Credentials = held.Credentials;
            if (held?.ClientCertificate != null) request.ClientCertificates.Add(held.ClientCertificate);
            using (cancellationToken.Register(request.Abort))
            {
                try
                {
                    if (post)
                    {
                        var body = Encoding.UTF8.GetBytes(query);
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                            await stream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                    }
                    using (var response = await request.GetResponseAsync().ConfigureAwait(false))
                        return ReadAll(response);
                }
                catch (WebException e) when (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(e.Message, e, cancellationToken);
                }
                catch (WebException e) when (e.Response is HttpWebResponse http)
                {
                    var text = Encoding.UTF8.GetString(ReadAll(http));
                    IDictionary<string, object> answer = null;
                    try { answer = JsonRead.Parse(text); } catch (ArgumentException) { }
                    var error = answer.Obj("error");
                    throw new ServerException(error != null ? (int)error.Num("code") : (int)http.StatusCode, error?.Str("message") ?? http.StatusDescription,
                        http.StatusCode == HttpStatusCode.Unauthorized && http.Headers["WWW-Authenticate"] != null);
                }
            }
        }

        static byte[] ReadAll(WebResponse response)
        {
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}

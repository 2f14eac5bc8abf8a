using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AuthenticationType = ESRI.ArcGIS.Client.IdentityManager.AuthenticationType;
using Credential = ESRI.ArcGIS.Client.IdentityManager.Credential;
using CredentialRequestInfos = ESRI.ArcGIS.Client.IdentityManager.CredentialRequestInfos;
using GenerateTokenOptions = ESRI.ArcGIS.Client.IdentityManager.GenerateTokenOptions;
using OAuthClientInfo = ESRI.ArcGIS.Client.IdentityManager.OAuthClientInfo;
using TokenAuthenticationType = ESRI.ArcGIS.Client.IdentityManager.TokenAuthenticationType;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    /// <summary>
    /// Manage access to a <see cref="Instance">portal / sharing system instance</see>.
    /// </summary>
    /// <remarks>
    /// <para>To manage a portal instance as you build your application, there are several ways to establish the
    /// desired connection (see table of connection methods below), yet in most cases, you will only need to perform three simple steps based on the capabilities you desire in your application:</para>
    /// 
    /// <list type="number">
    /// <item><description>Initialize the portal by providing the url of the instance to be managed.</description></item>
    /// <item><description>Connect to the instance, either as an anonymous or named user.</description></item>
    /// <item><description>Call the APIs you require.</description></item>
    /// </list>
    /// 
    /// <para>There are five ways to establish a connection with a portal / sharing system instance:</para>
    /// 
    /// <list type="table">
    /// <listheader><term>Method</term><description>Arguments</description></listheader>
    /// <item><term><see cref="SignInAnonymously()">SignInAnonymously()</see></term><description>none</description></item>
    /// <item><term><see cref="SignIn(System.Net.ICredentials, bool)">SignIn(ICredentials)</see></term><description><see cref="System.Net.ICredentials">network credentials</see> (ex. for IWA)</description></item>
    /// <item><term><see cref="SignIn(X509Certificate)">SignIn(X509Certificate)</see></term><description><see cref="System.Security.Cryptography.X509Certificates.X509Certificate">client certificate</see> / smart-card</description></item>
    /// <item><term><see cref="SignIn(string, string, bool)">SignIn(string username, string password)</see></term><description>user credentials</description></item>
    /// <item><term><see cref="SignIn(OAuthClientInfo)">SignIn(OAuthClientInfo)</see></term><description>OAuth client info</description></item>
    /// </list>
    /// </remarks>
    public static partial class Portal
    {
        #region Fields

        const string _referer = "arcgis.com";

        static ArcGISPortal _instance;
        static List<string> _networkIWARetryCount = new List<string>();
        static bool _initializingOrganization;

        #endregion Fields

        #region Constructor / Destructor

        static Portal()
        {
            // Token is the default mode until a challenge or the caller changes it.
            Authentication = PortalAuthentication.Token;
            // The handler is installed only if no other challenge method is set yet, so a host
            // application's own handler takes precedence.
            if (IdentityManager.Current.ChallengeMethodEx == null)
                IdentityManager.Current.ChallengeMethodEx = IdentityManagerChallengeEx;
        }

        #endregion Constructor / Destructor

        #region PublicProperties

        /// <summary>
        /// Check to see if there's a currently cached credential
        /// </summary>
        /// <value>
        /// <see langword="true"/> if there's a cached credential for the
        /// <see cref="System.Security.Principal.WindowsIdentity.GetCurrent().Name"> current user</see>
        /// on the current machine.
        /// </value>
        public static bool IsCredentialCached
        {
            get
            {
                // With no portal url there is nothing to key on, so the answer is false without
                // touching the vault.
                if (Portal.Url == null)
                    return false;

                // This looks up the key for Url, while CachedSignInExists uses SharingUrl. On an
                // all-SSL portal configured with http, the two can differ.
                return CredentialManager.GetCredential(GetCredentialManagerKey(Portal.Url), Portal.ClientAppType) != null;
            }
        }

        /// <summary>
        /// Get/set the authentication type to use with this instance.
        /// </summary>
        /// <remarks>This property is <see cref="Infrastructure.PortalAuthentication.Token">Token</see> by default.</remarks>
        public static PortalAuthentication Authentication { get; set; }
        /// <summary>
        /// Get/set the client app type.
        /// </summary>
        /// <remarks>This property should be set to something meaningful by embedding apps to avoid collisions when multiple apps share the same user account.</remarks>
        public static string ClientAppType { get; set; }
        /// <summary>
        /// Get/set the portal url to use.
        /// </summary>
        /// <remarks>This property can be of two different forms: organizations use a full url like, https://{host}/arcgis/sharing/rest/portals/{orgHash} versus individuals use a rest url like, https://www.arcgis.com/. Organizational urls can similarly be set to individuals rest url to sign-in outside of the organization.</remarks>
        public static string Url { get; set; }
        /// <summary>
        /// Retrieve the original url as configured at startup.
        /// </summary>
        public static string OriginalUrl { get; set; }
        /// <summary>
        /// Get the url to authenticate against using the services.
        /// </summary>
        public static string SharingUrl
        {
            get
            {
                if (Instance != null && Instance.ArcGISPortalInfo != null)
                {
                    // When the portal reports all-SSL, an http url is upgraded to https here only.
                    // Url itself is left as configured.
                    if (Instance.ArcGISPortalInfo.IsAllSSL && (!Url.StartsWith("https://")))
                        return Url.Replace("http://", "https://");
                }
                return Url;
            }
        }
        /// <summary>
        /// Get/set the configured home url.
        /// </summary>
        public static string HomeUrl { get; set; }
        /// <summary>
        /// Get/set whether or not this instance is a trial.
        /// </summary>
        public static bool IsTrial { get; set; }
        /// <summary>
        /// Retrieve the portal from the sharing system instance.
        /// </summary>
        public static ArcGISPortal Instance
        {
            get { return _instance; }
            private set
            {
                // Setting through the property raises InstanceChanged. The extension initializer
                // assigns _instance directly, so callers that need the event raise it themselves.
                _instance = value;
                InstanceChanged(null, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Retrieve the portal helper services from the sharing system instance.
        /// </summary>
        public static Dictionary<string, object> HelperServices { get; private set; }
        /// <summary>
        /// Retrieve the current version of this portal instance.
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                if (Instance == null)
                    return null;

                // A version string that does not parse gives null, the same as having no instance.
                Version value;
                if (Version.TryParse(Instance.CurrentVersion, out value))
                    return value;
                else
                    return null;
            }
        }
        /// <summary>
        /// Retrieve the role of the actively signed-in user.
        /// </summary>
        public static UserRole? CurrentUserRole
        {
            get
            {
                if (Instance == null || Instance.CurrentUser == null)
                    return null;

                return Instance.CurrentUser.Role;
            }
        }
        /// <summary>
        /// Determine units
        /// </summary>
        public static PortalUnits CurrentUnits
        {
            get
            {
                var units = PortalUnits.None;

                if (Instance != null)
                {
                    // Units are chosen in order: the user's own setting, then the portal default,
                    // then the region's metric flag. PortalUnits.None at each level means "not
                    // set".
                    units = Instance.ArcGISPortalInfo.Units;
                    if (Instance.CurrentUser != null && (Instance.CurrentUser.Units != PortalUnits.None))
                        units = Instance.CurrentUser.Units;
                }

                if (units == PortalUnits.None)
                    units = RegionInfo.CurrentRegion.IsMetric ? PortalUnits.Metric : PortalUnits.English;

                return units;
            }
        }

        /// <summary>
        /// Get the url to the geometry service hosted by the portal.
        /// </summary>
        public static string GeometryServiceUrl
        {
            get
            {
                // These service getters need Instance to be set. They return an empty string, not
                // null, when the portal has no such helper service.
                if (Instance.ArcGISPortalInfo.HelperServices != null
                    && Instance.ArcGISPortalInfo.HelperServices.GeometryService != null
                    && !String.IsNullOrEmpty(Instance.ArcGISPortalInfo.HelperServices.GeometryService.Url))
                    return Instance.ArcGISPortalInfo.HelperServices.GeometryService.Url;

                return String.Empty;
            }
        }

        /// <summary>
        /// Get the first geocode service's Url
        /// </summary>
        public static string GeocodeServiceUrl
        {
            get
            {
                if (Instance.ArcGISPortalInfo.HelperServices != null
                    && Instance.ArcGISPortalInfo.HelperServices.GeocodeServices != null
                    && Instance.ArcGISPortalInfo.HelperServices.GeocodeServices.Count() > 0
                    && !String.IsNullOrEmpty(Instance.ArcGISPortalInfo.HelperServices.GeocodeServices.First().Url))
                    return Instance.ArcGISPortalInfo.HelperServices.GeocodeServices.First().Url;

                return String.Empty;
            }
        }

        /// <summary>
        /// Get the geocode service's configured for this organization
        /// </summary>
        public static IEnumerable<GeocodeService> GeocodeServices
        {
            get
            {
                if (Instance.ArcGISPortalInfo.HelperServices != null
                    && Instance.ArcGISPortalInfo.HelperServices.GeocodeServices != null)
                    return Instance.ArcGISPortalInfo.HelperServices.GeocodeServices;

                return Enumerable.Empty<GeocodeService>();
            }
        }

        /// <summary>
        /// Get the url to the route service hosted by the portal.
        /// </summary>
        public static string RouteServiceUrl
        {
            get
            {
                if (Instance.ArcGISPortalInfo.HelperServices != null
                    && Instance.ArcGISPortalInfo.HelperServices.RouteService != null
                    && !String.IsNullOrEmpty(Instance.ArcGISPortalInfo.HelperServices.RouteService.Url))
                    return Instance.ArcGISPortalInfo.HelperServices.RouteService.Url;

                return String.Empty;
            }
        }

        /// <summary>
        /// Get the url to the service area service hosted by the portal.
        /// </summary>
        public static string ServiceAreaUrl
        {
            get
            {
                if (Instance.ArcGISPortalInfo.HelperServices != null
                    && Instance.ArcGISPortalInfo.HelperServices.ServiceAreaService != null
                    && !String.IsNullOrEmpty(Instance.ArcGISPortalInfo.HelperServices.ServiceAreaService.Url))
                    return Instance.ArcGISPortalInfo.HelperServices.ServiceAreaService.Url;

                return String.Empty;
            }
        }

        /// <summary>
        /// An event that can be subscribed to for changes to the portal.
        /// </summary>
        public static event EventHandler InstanceChanged = delegate { };

        #endregion PublicProperties

        #region Private Properties

        /// <summary>
        /// Get the crendential of the connected user
        /// </summary>
        internal static Credential CurrentCredential { get; private set; }

        /// <summary>
        /// Get the token of the connected user
        /// </summary>
        internal static string CurrentToken
        {
            get
            {
                if (CurrentCredential == null)
                    return null;

                return CurrentCredential.Token;
            }
        }

        /// <summary>
        /// Get the client certificate of the connected user
        /// </summary>
        internal static X509Certificate CurrentClientCertificate
        {
            get
            {
                if (CurrentCredential == null)
                    return null;

                return CurrentCredential.ClientCertificate;
            }
        }

        /// <summary>
        /// Get the networkCredentials of the connected user
        /// </summary>
        internal static ICredentials CurrentNetworkCredentials
        {
            get
            {
                if (CurrentCredential == null)
                    return null;

                return CurrentCredential.Credentials;
            }
        }

        /// <summary>
        /// Get whether or not a cached sign-in appears to exist
        /// </summary>
        public static bool CachedSignInExists
        {
            get
            {
                return CredentialManager.GetCredential(GetCredentialManagerKey(Portal.SharingUrl), Portal.ClientAppType) != null;
            }
        }

        /// <summary>
        /// A callback for adding code to validate usernames and passwords associated with token authentication.
        /// </summary>
        /// <remarks>This callback is intended for validating usernames and passwords against custom credential stores and should only be used if you wish to implement custom functionality.</remarks>
        internal static CredentialChallengeDelegate TokenChallengeCallback { get; set; }

        /// <summary>
        /// A callback for adding code to validate usernames and passwords associated with network authentication.
        /// </summary>
        /// <remarks>This callback is intended for validating usernames and passwords against custom credential stores and should only be used if you wish to implement custom functionality.</remarks>
        internal static CredentialChallengeDelegate NetworkChallengeCallback { get; set; }

        /// <summary>
        /// A callback for adding code to validate certificates.
        /// </summary>
        /// <remarks>This callback is intended for validating certificates against custom certificate stores and should only be used if you wish to implement custom functionality.</remarks>
        internal static CredentialChallengeDelegate CertificateChallengeCallback { get; set; }

        /// <summary>
        /// An event that can be subscribed to for changes to the sign-in status.
        /// </summary>
        internal static event EventHandler<SignedOutEventArgs> SignedOut;

        #endregion

        #region Private Methods

        private static GenerateTokenOptions CreateGenerateTokenOptions(PortalAuthentication authentication)
        {
            // TokenValidity -1 is passed through to the token request as is. OAuth2 maps to
            // OAuthAuthorize; every other mode, including Certificate and network ones, maps to
            // ArcGISToken.
            return new GenerateTokenOptions
            {
                Referer = _referer,
                TokenValidity = -1,
                TokenAuthenticationType = (authentication == PortalAuthentication.OAuth2 ? TokenAuthenticationType.OAuthAuthorize : TokenAuthenticationType.ArcGISToken)
            };
        }

        private static void IdentityManagerChallengeEx(CredentialRequestInfos credentialRequestInfos, Action<Credential, Exception> completeHandler, GenerateTokenOptions generateTokenOptions = null)
        {
            var url = credentialRequestInfos.Url;

            // This is the single entry point the IdentityManager uses for every credential
            // request. Each branch must end by calling completeHandler, or the request waits.
            switch (credentialRequestInfos.AuthenticationType)
            {
                case AuthenticationType.Certificate:
                    // Authentication switches to Certificate only when the challenge is for a url
                    // under Portal.Url. Challenges from other servers leave the portal's mode
                    // unchanged.
                    if (url.StartsWith(Portal.Url)) // Client certificate
                        Authentication = PortalAuthentication.Certificate;
                    CertificateChallenge(credentialRequestInfos, completeHandler);
                    break;
                case AuthenticationType.NetworkCredential:
                    NetworkChallenge(credentialRequestInfos, completeHandler);
                    break;
                case AuthenticationType.Token:
                default:
                    // The Token and default branches reset the portal mode to Token only for
                    // portal urls. Any unknown authentication type is handled as a token
                    // challenge.
                    if (url.StartsWith(Portal.Url))
                        Authentication = PortalAuthentication.Token;
                    TokenChallenge(credentialRequestInfos, completeHandler, generateTokenOptions);
                    break;
            }
        }

        private static async void TokenChallenge(CredentialRequestInfos credentialRequestInfos, Action<Credential, Exception> completeHandler, GenerateTokenOptions generateTokenOptions)
        {
            string info = string.Format("Token Challenge - {0}", credentialRequestInfos.Url); // Do not localize this.
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

            if (TokenChallengeCallback != null)
            {
                // If a callback is supplied, generate a token from the URL provided by the callback.
                var callbackCredential = TokenChallengeCallback(credentialRequestInfos.Url);
                if (callbackCredential != null)
                {
                    var generateToken = new GenerateTokenOptions
                    {
                        TokenValidity = -1,
                        TokenAuthenticationType = TokenAuthenticationType.ArcGISToken,
                        Referer = "arcgis.com"
                    };

                    var cred = await IdentityManager.Current.GenerateCredentialAsync(callbackCredential.UserName, callbackCredential.Password, callbackCredential.ServerInfo.OwningSystemUrl, generateToken);
                    if (cred != null)
                    {
                        completeHandler(cred, null);
                        return;
                    }
                }
            }
            else
            {
                // The vault is only consulted when the challenged host differs from the portal
                // host, or when no portal url is set or it does not parse. A challenge for the
                // portal's own host skips the vault and goes straight to the prompt.
                var credential = false;

                Uri credentialUri;
                // TryCreate failing here falls through to the Uri constructor, so a relative or
                // malformed challenge url throws a UriFormatException out of this async void
                // method.
                if (!Uri.TryCreate(credentialRequestInfos.Url, UriKind.Absolute, out credentialUri))
                    credentialUri = new Uri(credentialRequestInfos.Url);

                if (Portal.Url != null)
                {
                    Uri portalUri;
                    if (!Uri.TryCreate(Portal.Url, UriKind.Absolute, out portalUri)
                        || !credentialUri.Host.Equals(portalUri.Host, StringComparison.OrdinalIgnoreCase))
                        credential = true;
                }
                else
                    credential = true;

                if (credential)
                {
                    if (generateTokenOptions == null)
                        generateTokenOptions = CreateGenerateTokenOptions(Portal.Authentication);

                    // Check vault for prior successfully used credentials of any kind
                    var cachedCredential = GetCredentialFromVault(credentialRequestInfos.Url);
                    if (cachedCredential != null) // Use vaulted credential token
                    {
                        info = string.Format(CultureInfo.InvariantCulture, "Found a credential for url: {0}, with username: {1}.", credentialRequestInfos.Url, cachedCredential.UserName); // Don't localize this
                        Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                        var token = await IdentityManager.Current.GenerateCredentialAsync(cachedCredential.UserName, cachedCredential.Password, credentialRequestInfos.ServerInfo.TokenServiceUrl, generateTokenOptions);
                        if (token != null)
                        {
                            // A token with no expiry, or with DateTime.MinValue, is treated as an
                            // expired password. The user is told and the challenge fails rather
                            // than retrying.
                            if (token.ValidUntil == null || token.ValidUntil == DateTime.MinValue)
                            {
                                MessageBox.Show(Properties.Resources.ExpiredPasswordException, Properties.Resources.UnexpectedExceptionCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                                completeHandler(null, new System.Security.Authentication.AuthenticationException(Properties.Resources.ExpiredPasswordException)); // Password expired
                                return;
                            }

                            info = String.Format(Properties.Resources.CredentialsInfoValue, "********", token.ValidUntil == null ? "indeterminate" : token.ValidUntil.ToString());
                            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                            completeHandler(token, null);
                            return;
                        }
                    }
                }
            }

            // Fallback to user username/password entry
            info = "Prompting the user for username and password.";
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

            var results = await CredentialsUI.GetCredentialsDialog();
            if (results != null)
            {
                var credentials = new System.Net.NetworkCredential(results.Username, results.SecurePassword.ConvertToUnsecureString(), results.Domain);

                // Only Referer and TokenValidity are copied. The copy keeps the default
                // TokenAuthenticationType, so an OAuth setting on the incoming options does not
                // reach this token request.
                var generateTokenOptionsCopy = new GenerateTokenOptions();
                if (generateTokenOptions != null)
                {
                    generateTokenOptionsCopy.Referer = generateTokenOptions.Referer;
                    generateTokenOptionsCopy.TokenValidity = generateTokenOptions.TokenValidity;
                }

                var serverInfo = credentialRequestInfos.ServerInfo;
                var serverTokenUrl = credentialRequestInfos.ServerInfo.TokenServiceUrl;
                if (!serverTokenUrl.EndsWith("sharing/rest/generateToken", StringComparison.OrdinalIgnoreCase))
                {
                    serverTokenUrl = string.Format("{0}/sharing/rest/generateToken", credentialRequestInfos.ServerInfo.TokenServiceUrl.TrimEnd(new char[] { '/' }));
                }

                try
                {
                    var token = await IdentityManager.Current.GenerateCredentialAsync(credentials.UserName, credentials.Password, serverTokenUrl, generateTokenOptionsCopy);
                    if (token != null)
                    {
                        if (token.ValidUntil == null || token.ValidUntil == DateTime.MinValue)
                        {
                            MessageBox.Show(Properties.Resources.ExpiredPasswordException, Properties.Resources.UnexpectedExceptionCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                            completeHandler(null, new System.Security.Authentication.AuthenticationException(Properties.Resources.ExpiredPasswordException)); // Password expired
                            return;
                        }

                        info = String.Format(Properties.Resources.CredentialsInfoValue, "********", token.ValidUntil == null ? "indeterminate" : token.ValidUntil.ToString());
                        Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                        if (CredentialsUI.Instance.RememberMe())
                            token.SaveCredential(false);

                        completeHandler(token, null);
                        return;
                    }
                    else if (token == null)
                    {
                        var request = WebRequest.Create(credentialRequestInfos.ServerInfo.TokenServiceUrl);
                        request.Credentials = credentials;
                        ((HttpWebRequest)request).UserAgent = "BROWSER"; //Hashed for server business logic triggering use of cookie authentication as a valid credential (IWA tier)
                        // The 5000 ms timeout keeps the cookie probe from holding up the prompt
                        // flow. A timeout lands in the empty catch, and the flow falls back to the
                        // default challenge below.
                        request.Timeout = 5000; //5s
                        try
                        {
                            var webResponse = await request.GetResponseAsync();
                            if (webResponse != null)
                            {
                                string cookie = webResponse.Headers["Set-Cookie"];
                                if (!string.IsNullOrEmpty(cookie))
                                {
                                    token = new Credential()
                                    {
                                        Credentials = credentials,
                                        UserName = credentials.UserName,
                                        Password = credentials.Password,
                                        UserDomain = credentials.Domain,
                                        ServerInfo = serverInfo,
                                        SecurePassword = credentials.Password.ConvertToSecureString(),
                                    };

                                    if (CredentialsUI.Instance.RememberMe())
                                        SaveCredential(token.Credentials, (Portal.Url == token.ServerInfo.ServerUrl) ? Portal.Url : token.ServerInfo.ServerUrl);

                                    completeHandler(token, null);
                                    return;
                                }
                            }
                        }
                        catch
                        {
                            // eat it "Retry"
                        }
                    }
                }
                catch
                {
                    DeleteCredentialFromVault(serverInfo.ServerUrl);
                }
            }

            // Fallback to default implementation
            try
            {
                info = "Fallback to default.";
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                // This is the last resort, reached when the callback, the vault and the prompt
                // gave no credential. Whether OAuth is requested follows the current
                // Authentication setting.
                var credential = await IdentityManager.Current.GetCredentialAsync(
                    new IdentityManager.ServerInfo(credentialRequestInfos.Url, credentialRequestInfos.ServerInfo.IsTokenBasedSecurity),
                    Portal.Authentication == PortalAuthentication.OAuth2,
                    generateTokenOptions);

                completeHandler(credential, null);
                return;
            }
            catch (OperationCanceledException)
            {
                completeHandler(null, new OperationCanceledException()); // User cancelled case
                return;
            }
            catch (Exception ex)
            {
                info = Properties.Resources.PrimaryCredentialsFailed;
                Debug.WriteLine("<{0}> {1} : {2}", Assembly.GetExecutingAssembly().GetName(), info, ex.Message);
                ExceptionHandlerDialog.ShowException(ex, Properties.Resources.LogInExceptionCaption);
                completeHandler(null, ex);
            }
            finally
            {
                info = Properties.Resources.EnsureViewClosed;
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                CredentialsUI.Close();
            }
        }

        private static bool SameOwningSystemUrl(IdentityManager.ServerInfo info1, IdentityManager.ServerInfo info2)
        {
            // A null ServerInfo or a null owning url on either side makes the answer false. The
            // two are never equal then, even if both are null.
            string url1 = info1 == null ? null : info1.OwningSystemUrl;
            string url2 = info2 == null ? null : info2.OwningSystemUrl;

            if (url1 == null || url2 == null)
                return false;
            url1 = url1.Replace("https:", "http:");
            url2 = url2.Replace("https:", "http:");

            return url1 == url2;
        }

        private static void CertificateChallenge(CredentialRequestInfos credentialRequestInfos, Action<Credential, Exception> completeHandler)
        {
            if (CertificateChallengeCallback != null)
            {
                Exception ex = null;
                var cred = CertificateChallengeCallback(credentialRequestInfos.Url);
                // A callback that returns null completes with an AuthenticationException. A
                // certificate challenge never succeeds without a callback.
                if (cred == null) ex = new System.Security.Authentication.AuthenticationException();
                completeHandler(cred, ex);
            }
            else
            {
                //complete the request with an exception since we are not supporting this without a callback
                completeHandler(null, new System.Security.Authentication.AuthenticationException());
            }
        }

        private static async void NetworkChallenge(CredentialRequestInfos credentialRequestInfos, Action<Credential, Exception> completeHandler)
        {
            string info = string.Format("Network Challenge - {0}", credentialRequestInfos.Url); // Do not localize this.
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

            if (NetworkChallengeCallback != null)
            {
                // If a callback is supplied, generate an IdentityManager credential from the network credential provided by the callback.
                var callbackCredential = NetworkChallengeCallback(credentialRequestInfos.Url);
                if (callbackCredential != null)
                {
                    completeHandler(callbackCredential, null);
                    return;
                }
            }
            else
            {
                // Without a callback, a vaulted network credential is used only after a test load
                // of the url with it succeeds. Otherwise the user is prompted.
                var credential = GetCredentialFromVault(credentialRequestInfos.Url);
                if (credential != null)
                { // Check vaulted credential exists and isValidFor url
                    var valid = await credential.IsValidFor(credentialRequestInfos.Url);
                    if (valid)
                    {
                        info = string.Format(CultureInfo.InvariantCulture, "Found a credential for url: {0} with username: {1}.", credentialRequestInfos.Url, credential.UserName); // Don't localize this
                        Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                        completeHandler(credential, null);
                        return;
                    }
                }
            }

            // Fallback to user username/password entry
            info = "Prompting the user for username and password.";
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

            var results = await CredentialsUI.GetCredentialsDialog();
            if (results != null)
            {
                var credentials = new System.Net.NetworkCredential(results.Username, results.SecurePassword.ConvertToUnsecureString(), results.Domain);

                try
                {
                    var request = WebRequest.Create(credentialRequestInfos.ServerInfo.TokenServiceUrl);
                    request.Credentials = credentials;
                    ((HttpWebRequest) request).UserAgent = "BROWSER"; //Hashed for server business logic triggering use of cookie authentication as a valid credential (IWA tier)
                    request.Timeout = 5000; //5s
                    var webResponse = await request.GetResponseAsync();

                    if (webResponse != null)
                    {
                        string cookie = webResponse.Headers["Set-Cookie"];
                        if (!string.IsNullOrEmpty(cookie))
                        {
                            var token = new Credential()
                            {
                                Credentials = credentials,
                                UserName = credentials.UserName,
                                Password = credentials.Password,
                                UserDomain = credentials.Domain,
                                ServerInfo = credentialRequestInfos.ServerInfo,
                                SecurePassword = credentials.Password.ConvertToSecureString(),
                            };

                            if (CredentialsUI.Instance.RememberMe())
                                SaveCredential(token.Credentials, (Portal.Url == token.ServerInfo.ServerUrl) ? Portal.Url : token.ServerInfo.ServerUrl);

                            completeHandler(token, null);
                            return;
                        }
                    }
                }
                catch
                {
                    // eat it "Retry"
                }
            }

            // Fallback to default implementation
            info = "Fallback to default.";
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

            try
            {
                var credential = await IdentityManager.Current.GetCredentialAsync(
                    new IdentityManager.ServerInfo(credentialRequestInfos.Url, credentialRequestInfos.ServerInfo.IsTokenBasedSecurity),
                    true);

                // With RememberMe, the credential returned by the default challenge is persisted
                // as well as used.
                if (CredentialsUI.Instance.RememberMe())
                    credential.SaveCredential();

                completeHandler(credential, null);
                return;
            }
            catch (OperationCanceledException)
            {
                completeHandler(null, new OperationCanceledException()); // User cancelled case
                return;
            }
            catch (Exception ex)
            {
                info = Properties.Resources.PrimaryCredentialsFailed;
                Debug.WriteLine("<{0}> {1} : {2}", Assembly.GetExecutingAssembly().GetName(), info, ex.Message);
                ExceptionHandlerDialog.ShowException(ex, Properties.Resources.LogInExceptionCaption);
            } // Fall-through if the primary, user credentials fail
            finally
            {
                info = Properties.Resources.EnsureViewClosed;
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info);

                CredentialsUI.Close();
            }

            // This is reached only after the default challenge failed with a non-cancel exception.
            // It reports the failure so the request does not hang.
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), info = "NetworkChallenge cannot be handled.");
            completeHandler(null, new System.Security.Authentication.AuthenticationException(Properties.Resources.ErrorAuthenticatingCredentials));
        }

        private static NetworkCredential GetCredentialFromVault(string url)
        {
            var key = GetCredentialManagerKey(url);
            var credential = CredentialManager.GetCredential(key, Portal.ClientAppType);

            // The lookup runs in two passes. The Windows-user key is tried first, then the key
            // that includes the portal user name, so both kinds of saved entries are found.
            if (credential == null)
            {
                key = GetCredentialManagerKey(url, true); // Portal user name inclusive
                credential = CredentialManager.GetCredential(key, Portal.ClientAppType);
            }

            return credential;
        }

        private static bool DeleteCredentialFromVault(string url)
        {
            var key = GetCredentialManagerKey(url);
            return CredentialManager.DeleteCredential(key);
        }

        /// <summary>
        /// The url is loaded with the network credential. Success gives true and any error gives
        /// false, and progress is ignored.
        /// </summary>
        private static async Task<bool> IsValidFor(this NetworkCredential networkCredential, string url)
        {
            return await DataUtility<bool>.Load(url,
                (data) => true,
                (message, exception) => false,
                (progress, total, message) => { },
                networkCredentials: networkCredential);
        }

        internal static string GetCredentialManagerKey(string url, bool portalUserContext = false)
        {
            // Null or empty urls give a null key. Callers pass it on to the credential manager as
            // is.
            if (String.IsNullOrEmpty(url))
                return null;

            string key = null;
            string host = null;

            // A url that does not parse still yields a key: the whole string stands in as the host
            // part, so lookups never throw on a malformed server url.
            try
            { // Serverurl or signininfo.regionalServerUrl could be a bad uri
                Uri u = new Uri(url);
                host = u.Host;
            }
            catch (UriFormatException)
            {
                host = url;
            }

            // The portal user name goes into the key only when asked for and when a user is signed
            // in. Otherwise the Windows account name is used, so two Windows users on one machine
            // get different keys for the same url.
            if (Instance != null && Instance.CurrentUser != null && portalUserContext != false)
                key = String.Format("{0};{1}", Instance.CurrentUser.UserName, url);
            else
                key = String.Format("{0};{1}", Environment.UserName, url);

            using (var cryptoProvider = new SHA1CryptoServiceProvider())
            {
                // The vault key has the form "{ClientAppType}-{host}-{40 hex digits}": the SHA-1
                // hash of "user;url" gives 20 bytes, BitConverter prints them as "AB-CD-..." and
                // the dashes are stripped. Changing the hash, the encoding or the separator
                // orphans every credential already saved.
                return String.Format("{0}-{1}-{2}", ClientAppType, host, BitConverter.ToString(cryptoProvider.ComputeHash(Encoding.Default.GetBytes(key))).Replace("-", ""));
            }
        }

        #endregion Private Methods

        #region Portal Methods

        /// <summary>
        /// Initialize the portal without signing-in using PortalAuthentication with the last known portal url and cached credentials.
        /// </summary>
        public static async Task<PortalAccess> SignInAnonymously()
        {
            var access = PortalAccess.ReadOnly;
            if (Instance == null)
            {
                var url = HomeUrl ?? "https://www.arcgis.com";
                var results = await InitializeTaskAsync(new ArcGISPortal(), url);
                access = results.Access;
            }

            ESRI.ArcGIS.Client.Portal.Resources.Current.CurrentLocale = CultureInfo.CurrentUICulture;

            InstanceChanged(null, EventArgs.Empty);

            return access;
        }

        /// <summary>
        /// Sign-in using internal portal authentication.
        /// </summary>
        private static async Task<ESRI.ArcGIS.Client.Portal.PortalInitializeResult> SignIn(Credential credential)
        {
            try
            {
                var instance = (Instance != null) ? Instance : new ArcGISPortal(); // Get cookie or token

                IdentityManager.Current.RefreshCredentialOptions = new IdentityManager.CredentialOptions
                {
                    RequestFreshCredential = true
                };
                // Token options are reset before every initialization, so each sign-in starts a
                // new token session with fresh credentials.
                IdentityManager.Current.GenerateTokenOptions = CreateGenerateTokenOptions(PortalAuthentication.Token); //Each request equals 1 session

                var results = await instance.InitializeTaskAsync(Portal.Url);

                // This runs without being awaited. HelperServices is an empty dictionary until the
                // request returns, and it stays empty if the request fails.
                GetHelperServices(); //Lightweight call that returns helper services

                return results;
            }
            catch (Exception e)
            {
                // On failure the instance is cleared, which raises InstanceChanged, and the result
                // is null, so the callers read it as a failure.
                Instance = null;
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("SignIn( OnwingSystemUrl: {0} )", credential.ServerInfo.OwningSystemUrl));
                String title = String.Format(Properties.Resources.LogInExceptionCaption, credential.ServerInfo.OwningSystemUrl);
                MessageBox.Show(String.Format("{0} : {1}", title, e.Message), title, MessageBoxButton.OK, MessageBoxImage.Error);

                return null;
            }
        }

        /// <summary>
        /// Retrieve helper services from the portal such as: geometry, geocoding, print, routing.
        /// </summary>
        private static async void GetHelperServices()
        {
            // HelperServices is replaced with an empty dictionary first, so readers never see
            // values from a previous portal while the request is pending.
            HelperServices = new Dictionary<string, object>();
            try
            {
                var helperResults = await Instance.ArcGISPortalInfo.GetHelperServicesTaskAsync();
                HelperServices = helperResults.HelperServices;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), "GetHelperServicesTaskAsync failure: " + ex);
            }
        }

        /// <summary>
        /// Sign-in using OAuth 2.0 authentication.
        /// </summary>
        private static async Task<ESRI.ArcGIS.Client.Portal.PortalInitializeResult> SignIn(string url, string username, string password)
        {
            try
            {
                var instance = new ArcGISPortal();

                IdentityManager.Current.RefreshCredentialOptions = new IdentityManager.CredentialOptions
                {
                    RequestFreshCredential = true
                };
                IdentityManager.Current.GenerateTokenOptions = CreateGenerateTokenOptions(PortalAuthentication.Token); //Each request equals 1 session
                var portalInfo = await IdentityManager.Current.GetServerInfoAsync(url);

                // Only the hosts are compared, so a portal and an owning system on different paths
                // of one host are accepted.
                var url1 = new Uri(Portal.Url);
                var url2 = new Uri(portalInfo.OwningSystemUrl);
                
                // Signing in with credentials from another host is refused and reported through
                // the catch below.
                if (url1.Host != url2.Host)
                    throw new ArcGISPortalException(Properties.Resources.ErrorArcGISOnline);

                var results = await instance.InitializeTaskAsync(Portal.Url);

                GetHelperServices(); //Lightweight call that returns helper services

                return results;
            }
            catch (Exception e)
            {
                Instance = null;
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("SignIn( Url: {0} Username: {1} )", url, username));
                String title = String.Format(Properties.Resources.LogInExceptionCaption, url);
                MessageBox.Show(String.Format("{0} : {1}", title, e.Message), title, MessageBoxButton.OK, MessageBoxImage.Error);

                return null;
            }
        }

        /// <summary>
        /// Sign-in using OAuth 2.0 authentication.
        /// </summary>
        public static async Task<bool> SignIn(OAuthClientInfo oauthInfo)
        {
            var response = await IdentityManager.Current.GenerateCredentialWithOAuthAsync(oauthInfo);
            if (response != null)
            {
                MessageBox.Show(string.Format(Properties.Resources.InfoPKCEAppSignInResponse, response.RefreshToken, response.ExpiresIn), oauthInfo.RedirectUri);
                // The refresh token stands in the password position of the internal SignIn, which
                // uses it only for logging. The returned bool is true when that call returns a
                // result.
                return await SignIn(oauthInfo.PortalUrl, response.Username, response.RefreshToken) != null;
            }
            
            return false;
        }

        /// <summary>
        /// Sign-in using OAuth 2.0 authentication, user credentials and optional cache saving.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="saveCredential">Whether the credential is sticky for current session only or should be persisted; defaults to <see langword="true"/> - persisted.</param>
        /// <returns><see langword="true"/> if successful, <see langword="false"/> otherwise.</returns>
        public static async Task<bool> SignIn(string username, string password, bool saveCredential = true)
        {
            // A name is in this list when a previous attempt found no network or IWA
            // configuration. Its presence switches this call to the cookie and network retry path.
            var retryCount = _networkIWARetryCount.FirstOrDefault(i => i == username);
            if (Portal.Authentication == PortalAuthentication.NetworkUsername) // Legacy applications using old API
            {
                var credential = new Credential { Credentials = new System.Net.NetworkCredential(username, password), ServerInfo = new IdentityManager.ServerInfo { ServerUrl = Portal.Url, TokenServiceUrl = Portal.Url }, UserDomain = Environment.MachineName };
                return await SignIn(credential) != null;
            }
            else if (Portal.Authentication == PortalAuthentication.Token)
            {
                // The portal's token service gives a token for the name and password (none when
                // it refuses them); the portal is then read with it, as the signed-in user.
                try
                {
                    var serverInfo = await IdentityManager.Current.GetServerInfoAsync(Portal.SharingUrl);
                    var credential = await IdentityManager.Current.GenerateCredentialAsync(username, password, serverInfo.TokenServiceUrl, CreateGenerateTokenOptions(PortalAuthentication.Token));
                    if (credential == null)
                        return false;
                    credential.ServerInfo = serverInfo;

                    var signedIn = (await InitializeTaskAsync(new ArcGISPortal(), Portal.Url)).Access == PortalAccess.SignIn;
                    GetHelperServices();
                    InstanceChanged(null, EventArgs.Empty);
                    if (signedIn && saveCredential)
                        credential.SaveCredential(false);
                    return signedIn;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("SignIn( Url: {0} Username: {1} ) : {2}", Portal.Url, username, e.Message));
                    return false;
                }
            }
            else if (Portal.Authentication == PortalAuthentication.IntegratedWindows || retryCount != null)
            {
                String info = "<{0}> {1}"; // Do not localize this.
                // On a retry, the credentials are first tried as a plain network login on the
                // sharing url. A Set-Cookie reply is taken as proof of a valid network session.
                if (retryCount != null)
                {
                    info = info + " : {2}";

                    try
                    {
                        var request = WebRequest.Create(Portal.SharingUrl);
                        request.Credentials = new System.Net.NetworkCredential(username, password);
                        var webResponse = await request.GetResponseAsync();

                        if (webResponse != null)
                        {
                            string cookie = webResponse.Headers["Set-Cookie"];
                            if (!String.IsNullOrEmpty(cookie))
                            {
                                Debug.WriteLine("<{0}> " + info, Assembly.GetExecutingAssembly().GetName(), "SignIn: GetResponseAsync - cookie received", "Custom");

                                var credential = new Credential { Credentials = new System.Net.NetworkCredential(username, password),  ServerInfo = new IdentityManager.ServerInfo { ServerUrl = Portal.Url, TokenServiceUrl = Portal.Url}, UserDomain = Environment.MachineName };
                                return await SignIn(credential) != null;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("<{0}> " + info, Assembly.GetExecutingAssembly().GetName(), "SignIn GetResponseAync cookie test error " , e.Message);
                    }

                    { // If retry count exists then try again, using cookie authentication, the IdentityManager will invoke the challenge handler again resulting in explicit token challenge
                        // If the cookie test gave nothing, the challenge for the sharing url is
                        // re-run. The IdentityManager then calls the challenge handler again,
                        // which produces an explicit token challenge.
                        try
                        {
                            var safeUrl = Portal.SharingUrl.TrimEnd(new char[] { '/' });
                            var validCookieOrToken = IdentityManager.Current.FindChallenge(new IdentityManager.ServerInfo(Portal.SharingUrl, true));
                            await validCookieOrToken.InitializeAsync(safeUrl, new GenerateTokenOptions { Referer = _referer, TokenValidity = -1});
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("<{0}> " + info, Assembly.GetExecutingAssembly().GetName(), "SignIn Cached url - " + Portal.SharingUrl, e.Message);
                        }
                    }
                }

                // After the IWA or retry path, the name is always dropped, so the retry happens at
                // most once per failed attempt.
                _networkIWARetryCount.RemoveAll(r => r == username); // Retry completed or not required, clear list
            }
            else { _networkIWARetryCount.Add(username); } // Missing or legacy portal configuration, retry using non network, network credential

            var oauthInfo = new OAuthClientInfo
            {
                ClientId = username,
                PortalUrl = Portal.Url,
                RedirectUri = "https://portal.example/oauth/callback"
            };
            // The sign-out handler clears the retry entry for this name and then removes itself.
            // The OAuthChallenge handler is removed once this sign-in is done.
            EventHandler<SignedOutEventArgs> eh = null;
            eh = (sender, e) => { _networkIWARetryCount.RemoveAll(r => r == username); SignedOut -= eh; }; // Clear lists of username...
            // The OAuth challenge is answered only for sharing urls. The redirect and client id
            // from the challenge replace the initial ones before a new OAuth sign-in starts.
            EventHandler<IdentityManager.OAuthChallengeEventArgs> challenged = async (sender, e) => { if (e.Url != null && e.Url.Contains("sharing/rest")) { Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), "OAuthChallenge, e.Url = " + e.Url); oauthInfo.RedirectUri = e.RedirectUri; oauthInfo.ClientId = e.ClientId; await SignIn(oauthInfo); } };
            IdentityManager.Current.OAuthChallenge += challenged;
            SignedOut += eh;

            try
            {
                var results = await IdentityManager.Current.GenerateCredentialWithOAuthAsync(oauthInfo);
                return results != null;
            }
            finally
            {
                IdentityManager.Current.OAuthChallenge -= challenged;
            }
        }

        /// <summary>
        /// Sign-in using a client certificate.
        /// </summary>
        public static async Task<bool> SignIn(X509Certificate certificate)
        {
            try
            {
                var url = new Uri(Portal.Url);
                url = new Uri(Portal.Url.Replace(url.AbsolutePath, ""));

                var credential = new Credential();
                credential.ClientCertificate = certificate;
                credential.ServerInfo = await IdentityManager.Current.GetServerInfoAsync(string.Format("{0}://{1}/server/sharing/generateToken", url.Scheme, url.Host));

                var results = await SignIn(credential);

                return results != null;
            }
            catch (ArcGISPortalException e)
            {
                Debug.WriteLine("{0}", e.Message);
            }

            return false;
        }

        /// <summary>
        /// Sign-in using a network credential.
        /// </summary>
        public static async Task<bool> SignIn(ICredentials networkCredentials, bool saveCredential = false)
        {
            var serverInfo = await IdentityManager.Current.GetServerInfoAsync(Portal.Url);
            var credential = new Credential
            {
                Credentials = networkCredentials,
                ServerInfo = serverInfo
            };

            if (networkCredentials is NetworkCredential)
            {
                var networkCredential = networkCredentials as NetworkCredential;

                // The user name, domain and password are copied onto the credential only when it
                // will not be saved. The domain comes from the credential the ICredentials returns
                // for the portal url.
                if (!saveCredential)
                {
                    credential.UserName = networkCredential.UserName;
                    credential.UserDomain = networkCredentials.GetCredential(new Uri(Portal.Url), IdentityManager.Current.GetAuthenticationType(Portal.Url)).Domain;
                    credential.SecurePassword = networkCredential.Password.ConvertToSecureString();
                }

                var results = await SignIn(credential);

                if (results != null)
                {
                    // Credentials are persisted only after the sign-in returns a result.
                    if (saveCredential)
                        SaveCredential(networkCredentials, (Portal.Url == credential.ServerInfo.ServerUrl) ? Portal.Url : credential.ServerInfo.ServerUrl);
                }

                return results != null;
            }

            // ICredentials that are not a NetworkCredential, for example a CredentialCache, always
            // give false without any network call.
            return false;
        }

        /// <summary>
        /// Sign-in using a cached credential.
        /// </summary>
        public static async Task<bool> SignInUsingCachedCredential(PortalAuthentication authenticationType)
        {
            // A token sign-in takes the name and password that the vault remembers. For other
            // kinds the vault is only checked for an entry, and the portal initialization lets the
            // IdentityManager challenge handler fetch the credential.
            var remembered = GetCredentialFromVault(Portal.SharingUrl);
            if (authenticationType == PortalAuthentication.Token && remembered != null)
                return await SignIn(remembered.UserName, remembered.Password, false);
            if (CredentialManager.GetCredential(GetCredentialManagerKey(Portal.SharingUrl), Portal.ClientAppType) != null)
            {
                var results = await InitializeTaskAsync(new ArcGISPortal(), Portal.Url);
                ESRI.ArcGIS.Client.Portal.Resources.Current.CurrentLocale = CultureInfo.CurrentUICulture;
                InstanceChanged(null, EventArgs.Empty);

                // Success here means the portal reports sign-in access, not only the result the
                // other SignIn overloads test for.
                return results.Access == PortalAccess.SignIn;
            }

            return false;
        }

        /// <summary>
        /// Sign-out of the portal, clear portal tokens, and saved credentials.
        /// </summary>
        public static async void SignOut(SignOutReason reason = SignOutReason.Default)
        {
            // The server info is fetched before the try, so a failure here escapes this async void
            // method and skips the cleanup in finally.
            var serverInfo = await IdentityManager.Current.GetServerInfoAsync(SharingUrl);
            try
            {
                var credential = IdentityManager.Current.FindCredential(serverInfo);
                DeleteCredentialFromVault(credential.ServerInfo.ServerUrl);
                IdentityManager.Current.RemoveCredential(credential);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), ex);

                if (CachedSignInExists)
                    CredentialManager.DeleteCredential(GetCredentialManagerKey(SharingUrl));
            }
            finally
            {
                Portal.Instance = null;
                CurrentCredential = null;
                var signedOut = SignedOut;
                if (signedOut != null)
                    signedOut(null, new SignedOutEventArgs(reason));
            }
        }

        /// <summary>
        /// Retrieve an item from the portal.
        /// </summary>
        public static async Task<ArcGISPortalItem> GetItem(string itemId)
        {
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("GetItem( ItemId: {0} )", itemId));

            var serverInfo = await IdentityManager.Current.GetServerInfoAsync(Portal.Url);
            var results = await Instance.GetPortalItemTaskAsync(itemId);

            return results.Result;
        }

        /// <summary>
        /// Retrieve a folder from the portal-user's library.
        /// </summary>
        public static async Task<ArcGISPortalFolder> GetFolder(string folderId)
        {
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("GetFolder( FolderId: {0} )", folderId));

            var results = await Instance.GetPortalUserTaskAsync(Instance.CurrentUser.UserName);
            // A null folder id gives null. Otherwise this is the first folder of the current user
            // whose id matches exactly, or null if none does.
            var folder = (folderId != null) ? results.Result.Folders.FirstOrDefault(f => folderId.Equals(f.Id)) : null;

            return folder;
        }

        /// <summary>
        /// Delete a folder from the portal-user's library.
        /// </summary>
        public static async Task<bool> DeleteFolder(string folderId)
        {
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("DeleteFolder( FolderId: {0} )", folderId));

            try
            {
                // A missing folder counts as success: nothing is deleted and true is returned.
                var folder = (folderId != null) ? await Portal.GetFolder(folderId) : null;
                if (folder != null)
                {
                    // Delete all items
                    var qbuilder = new QueryBuilder(SearchOperator.And);
                    qbuilder.AddFilter(FilterType.OwnerFolder_In, folderId);

                    // The items are deleted one by one before the folder, so the folder is empty
                    // when it is removed. A failure part way through leaves the remaining items
                    // and returns false.
                    var results = await Instance.SearchItemsTaskAsync(null, qbuilder.ToString(), QuerySortField.Created, QuerySortOrder.Ascending, int.MaxValue);
                    foreach (var item in results.Results.ToArray())
                    {
                        await Instance.DeleteItemTaskAsync(item);
                    }
                    // Delete all folders
                    await Instance.DeleteFolderTaskAsync(folderId);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("Deletefolder( FolderId: {0} ) : {1}", folderId, e.Message));
            }

            return false;
        }

        /// <summary>
        /// Create a folder in the portal-user's library.
        /// </summary>
        public static async Task<ArcGISPortalFolder> CreateFolder(string folderName)
        {
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("CreateFolder( FolderName: {0} )", folderName));

            var results = await Instance.CreateFolderTaskAsync(folderName);
            return results.Folder;
        }

        /// <summary>
        /// Retrieve a user/role from the portal.
        /// </summary>
        public static async Task<ArcGISPortalUser> GetUser(string userName)
        {
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("GetUserTaskAsync( UserName: {0} )", userName));

            var results = await Instance.GetPortalUserTaskAsync(userName);
            return results.Result;
        }

        /// <summary>
        /// Retrieve a list of existing, portal-user's items.
        /// </summary>
        public static async Task<List<string>> GetExistingItemTitles(ItemType type)
        {
            Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("GetExistingItemTitles( type: {0} )", type));

            List<string> list = new List<string>();
            var qb = new QueryBuilder(SearchOperator.And);

            qb.AddCondition("owner", FilterOperator.Is, Instance.CurrentUser.UserName);
            qb.AddCondition("userType", FilterOperator.Is, "both");
            qb.AddCondition("type", FilterOperator.Is, type.GetDescription());

            // At most 100 titles are returned, lower-cased for case-insensitive comparison by
            // callers.
            var results = await Instance.SearchItemsTaskAsync(null, qb.ToString(), QuerySortField.Title, QuerySortOrder.Ascending, 100);
            foreach (var portalItem in results.Results)
            {
                list.Add(portalItem.Title.ToLower());
            }
            return list;
        }

        /// <summary>
        /// Download the properties of an item from the portal.
        /// </summary>
        public static async Task<bool> DownloadItem(ArcGISPortalItem item, string fileName)
        {
            try
            {
                var host = Url.Split(new char[] { '/' })[2];
                // The scheme test looks only at the first character, so any url starting with 'h',
                // http included, is sent over https.
                Uri uri = new Uri(String.Format("{0}://{1}/sharing/content/items/{2}/info/{3}", Url[0] == 'h' ? "https" : "http", host, item.Id, item.InfoUrl));
                return await DataUtility<bool>.Load(
                    uri.AbsoluteUri,

                (data) =>
                {
                    if (data == null)
                        throw new NullReferenceException(Properties.Resources.ItemDataNull);

                    return true;
                },

                (message, exception) =>
                {
                    // Cancellation stays silent. Other load errors show a message, and every error
                    // path gives false.
                    if (exception != null && exception.GetType() != typeof(OperationCanceledException))
                    {
                        var unused = MessageBox.Show(Properties.Resources.ErrorAccessResource, Properties.Resources.UnexpectedExceptionCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return false;
                },
                (progress, total, message) => { },

                responseType: ResponseType.File,
                networkCredentials: Portal.CurrentNetworkCredentials,
                clientCertificate: Portal.CurrentClientCertificate,

                fileName: fileName);
            }
            catch (Exception e)
            { // Fail silently on permissions access issue
                Debug.WriteLine("<{0}> {1}", Assembly.GetExecutingAssembly().GetName(), String.Format("DownloadItem( ItemId: {0} ) : {1}", item.Id, e.Message));
            }

            return false;
        }

        /// <summary>
        /// Download the properties of an item from the portal.
        /// </summary>
        public static async Task<bool> DownloadItem(string itemId, string fileName)
        {
            var item = await Instance.GetPortalItemTaskAsync(itemId);
            return await DownloadItem(item.Result, fileName);
        }

        #endregion Portal Methods

        #region Extension Methods

        /// <summary>
        /// Connect to the portal, authenticating as a portal account.
        /// </summary>
        private static async Task<ESRI.ArcGIS.Client.Portal.PortalInitializeResult> InitializeTaskAsync(this ArcGISPortal portal, string url)
        {
            // The cached sign-in initializes the portal url again, so it is not started from
            // within itself.
            if (Portal.Authentication == PortalAuthentication.OAuth2 && !_initializingOrganization && Regex.Match(url, "(?i:^https://www.arcgis.com/sharing/rest/portals/[a-z0-9]{16}$)").Success)
            {
                _initializingOrganization = true;
                try
                {
                    await Portal.SignInAnonymously().ContinueWith(t => SignInUsingCachedCredential(Portal.Authentication)).Unwrap();
                }
                finally
                {
                    _initializingOrganization = false;
                }
            }

            var results = await portal.InitializeTaskAsync(url, Portal.ClientAppType);

            // The field is set directly, so InstanceChanged is not raised here. Callers that need
            // the event raise it themselves.
            _instance = portal;
            CurrentCredential = results.Credential;
            HomeUrl = results.HomeUrl;
            // Only the exact host "trial.arcgis.com", in any letter case, marks the portal as a
            // trial.
            IsTrial = Regex.Match(portal.ArcGISPortalInfo.PortalHostname, @"^trial\.arcgis\.com$", RegexOptions.IgnoreCase).Success;

            return results;
        }

        private static String UrlAppend(string url, string path, params object[] args)
        {
            // A slash is inserted only when neither side has one. Two slashes are kept as they
            // are: "a/" + "/b" gives "a//b". The joined text is then used as a format string, so
            // braces in the url must be escaped.
            if (!url.EndsWith("/") && !path.StartsWith("/"))
                url += "/";

            return String.Format(url + path, args);
        }

        public static Task<SearchResultInfo<ArcGISPortalItem>> SearchItemsTaskAsync(this ArcGISPortal portal, ItemType itemType, string query, QuerySortField sortField, QuerySortOrder sortOrder, int count, int startIndex = 1)
        {
            return portal.SearchItemsTaskAsync(new ItemType[] { itemType }, query, sortField, sortOrder, count, startIndex);
        }

        public static Task<SearchResultInfo<ArcGISPortalItem>> SearchItemsTaskAsync(this ArcGISPortal portal, IEnumerable<ItemType> itemTypes, string query, QuerySortField sortField, QuerySortOrder sortOrder, int count, int startIndex = 1)
        {
            var typeQuery = GetItemTypesQuery(itemTypes);
            // The item-type filter always applies. A non-empty query is ANDed onto it, and null or
            // empty leaves only the type filter.
            if (!String.IsNullOrEmpty(query))
                typeQuery = typeQuery + " AND " + query;

            return SearchItemsTaskAsync(portal, typeQuery, sortField, sortOrder, count, startIndex);
        }

        #endregion Extension Methods
    }
}

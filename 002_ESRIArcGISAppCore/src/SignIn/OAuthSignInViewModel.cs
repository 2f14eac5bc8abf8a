/*
 * Runs an OAuth sign-in against the portal and shows the authorization page in an embedded
 * browser. SignIn builds the client info with this object as the authorizer and awaits the portal
 * sign-in. AuthorizeAsync navigates the browser and returns a task that the Navigating handler
 * completes once a URL containing the callback path carries a code or an error. Sign-in counts
 * only when it yields a current user with a role; otherwise the session is signed out and an error
 * is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ESRI.ArcGIS.Client;
using static ESRI.ArcGIS.Client.IdentityManager;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Resources.Localization;
using Portal = ESRI.ArcGIS.AppCore.Infrastructure.Portal;

namespace ESRI.ArcGIS.AppCore.SignIn
{
  /// <summary>
  /// <see cref="ISignIn"/> implementation for <see cref="SignInType.OAuthPkce"/> and <see cref="SignInType.PublicAccount"/>.
  /// </summary>
  class OAuthSignInViewModel : ViewModel, IOAuthAuthorize, ISignIn
  {
    #region Members

    /// <summary>
    /// Out-of-band redirect URI for desktop apps, sent as the redirect in the client info.
    /// </summary>
    const string StandardAppDesktopRedirectUri = "urn:ietf:wg:oauth:2.0:oob";
    private string _callbackUrl;
    /// <summary>
    /// Completed by the Navigating handler with the callback's query parameters or with an error;
    /// each AuthorizeAsync call creates a new one.
    /// </summary>
    private TaskCompletionSource<IDictionary<string, string>> _tcs;
    ISignInAppSettings _settings;
    private bool _isBusy;
    private WebBrowser _webBrowser = new WebBrowser();

    #endregion

    #region Constructor
    public OAuthSignInViewModel(ISignInAppSettings appSettings)
	  {
      _settings = appSettings;
	  }
    #endregion

    #region ViewModel
    public bool IsBusy
    {
      get { return _isBusy; }
      set { SetProperty(ref _isBusy, value, "IsBusy"); }
    }

    public WebBrowser WebBrowser
    {
      get { return _webBrowser; }
    }
    #endregion

    #region SignIn

    [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers", Justification = "Navigation with InformationNotification. Display only task, oauth flow.")]
    public async Task<bool> SignIn()
    {
      bool authenticated;
      try
      {
        // The busy indicator starts on only when credentials are already cached.
        IsBusy = Portal.IsCredentialCached;

        // create OAuth info object
        OAuthClientInfo info = new OAuthClientInfo
        {
          ClientId = _settings.AppId,
          PortalUrl = Portal.Url,
          RedirectUri = StandardAppDesktopRedirectUri,
          OAuthAuthorize = this
        };

        authenticated = await Portal.SignIn(info);
        if (!authenticated || Portal.Instance.CurrentUser == null)
        {
          Portal.SignOut(SignOutReason.Default);
          throw new InvalidOperationException(StringResources.SignInInvalid);
        }

        // An account without a role is refused as not belonging to an organization.
        if (!Portal.CurrentUserRole.HasValue)
        {
          Portal.SignOut(SignOutReason.Default);
          throw new InvalidOperationException(StringResources.NonOrganizationAccount);
        }
      }
      catch (Exception ex)
      {
        IsBusy = false;

        // A user denial, matched by message ignoring case, returns false instead of throwing;
        // other errors propagate.
        if (String.Compare(ex.Message, "The user denied your request.", true) == 0)
          return false;

        throw;
      }

      return authenticated;
    }

    public Task<IDictionary<string, string>> AuthorizeAsync(string url, string authorizeUrl, string callbackUrl)
    {
      // Only the path and query are kept, so a callback whose path and query are /cb?x=1 matches
      // any navigated URL that contains that text.
      _callbackUrl = new System.Uri(callbackUrl).PathAndQuery;
      _tcs = new TaskCompletionSource<IDictionary<string, string>>();

      IsBusy = false;
      // hideCancel and the current culture's locale are appended to the authorize URL.
      _webBrowser.Navigate(authorizeUrl + "&hideCancel=True&locale=" + CultureInfo.CurrentCulture.Name);
      _webBrowser.Navigating += WebBrowserOnNavigating;

      return _tcs.Task;
    }

    private void WebBrowserOnNavigating(object sender, NavigatingCancelEventArgs e)
    {
      WebBrowser browser = sender as WebBrowser;
      Uri uri = e.Uri;
      if (browser == null || uri == null)
        return;

      // Other navigations pass untouched, and a matching one with neither code nor error leaves
      // the task pending and the handler attached.
      if (!String.IsNullOrEmpty(uri.AbsoluteUri) && uri.AbsoluteUri.Contains(_callbackUrl))
      {
        IsBusy = true;
        IDictionary<string, string> p = DecodeParameters(uri);
        // A response with a code or an error ends the wait and detaches the handler.
        if (p.ContainsKey("code"))
        {
          _webBrowser.Navigating -= WebBrowserOnNavigating;
          _webBrowser.Visibility = Visibility.Collapsed;
          _tcs.SetResult(p);
        }
        else if (p.ContainsKey("error"))
        {
          _webBrowser.Navigating -= WebBrowserOnNavigating;
          _webBrowser.Visibility = Visibility.Collapsed;
          string errorDescription = p.ContainsKey("error_description") ? p["error_description"] : null;
          // An empty or missing error_description falls back to the error code itself.
          errorDescription = String.IsNullOrEmpty(errorDescription) ? p["error"] : errorDescription;
          _tcs.SetException(new InvalidOperationException(errorDescription));
        }
      }
    }

    private static IDictionary<string, string> DecodeParameters(Uri uri)
    {
      var d = new Dictionary<string, string>();
      // Repeated keys come back as one comma-joined value, so a=1&a=2 maps a to 1,2.
      NameValueCollection coll = System.Web.HttpUtility.ParseQueryString(uri.Query);
      foreach (string key in coll.AllKeys)
      {
        d.Add(key, coll[key]);
      }

      return d;
    }

    #endregion
  }
}

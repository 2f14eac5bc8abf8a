/*
 * Drives a portal sign-in screen. The public SignIn() first tries an automatic sign-in chosen by
 * the portal's authentication mode: a cached credential or anonymous access, the process's Windows
 * credentials, or a client certificate. If that fails, it shows the username and password fields
 * and awaits a TaskCompletionSource. Only a later successful manual sign-in through
 * SignIn(PasswordBox) and DoSignIn completes it. A failed manual attempt signs out, restores the
 * authentication mode and sets ErrorMessage, while IsBusy and CanSignIn drive the view's state.
 */
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.SignIn
{
  class TokenSignInViewModel : ViewModel, ISignIn, INotifyPropertyChanged
  {
    #region Fields
    private string _username;
    /// <summary>
    /// Static, so the remember choice persists across instances of this view model within the
    /// process; it starts as true.
    /// </summary>
    private static bool _rememberPassword = true;
    private bool _showUsernamePassword;
    private bool _showRememberPassword = true;
    private bool _showSubTitle = true;
    private string _errorMessage;
    private bool _isBusy;
    private bool _canSignIn;
    /// <summary>
    /// Created by SignIn() after automatic sign-in fails, and completed with true only by a
    /// successful DoSignIn.
    /// </summary>
    private TaskCompletionSource<bool> _tcs;
    #endregion

    #region Constructor
    public TokenSignInViewModel(ISignInAppSettings appSettings)
    {
      SignInAppSettings = appSettings;
      // The credential fields start visible only when nothing is cached and the mode is Token or
      // NetworkHttp; AutoTokenSignIn can reveal them later.
      _showUsernamePassword = !Infrastructure.Portal.CachedSignInExists && 
                             (Infrastructure.Portal.Authentication == PortalAuthentication.Token || Infrastructure.Portal.Authentication == PortalAuthentication.NetworkHttp);

      // Set text box focus upon loading control
      if (string.IsNullOrEmpty(_username))
        IsUsernameFocused = true;
      else
        IsPasswordFocused = true;
    }

    #endregion

    #region Properties
    public ISignInAppSettings SignInAppSettings { get; private set; }

    public X509Certificate ClientCertificate { get; set; }

    public bool ShowUsernamePassword
    {
      get { return _showUsernamePassword; }
      set { SetProperty(ref _showUsernamePassword, value, "ShowUsernamePassword"); }
    }

    public string Username
    {
      get
      {
        return _username;
      }
      set
      {
        SetProperty(ref _username, value, "Username");
      }
    }

    public bool RememberPassword
    {
      get
      {
        return _rememberPassword;
      }
      set
      {
        SetProperty(ref _rememberPassword, value, "RememberPassword");
      }
    }

    public bool ShowRememberPassword
    {
      get { return _showRememberPassword; }
      set { SetProperty(ref _showRememberPassword, value, "ShowRememberPassword"); }
    }

    public bool ShowSubTitle
    {
      get { return _showSubTitle; }
      set { SetProperty(ref _showSubTitle, value, "ShowSubTitle"); }
    }

    public bool IsUsernameFocused { get; private set; }

    public bool IsPasswordFocused { get; private set; }

    public string ErrorMessage
    {
      get { return _errorMessage; }
      set { SetProperty(ref _errorMessage, value, "ErrorMessage"); }
    }

    /// <summary>
    /// Updates whether sign in is possible based on the password field.
    /// </summary>
    /// <param name="passwordBox">Control holding the password field.</param>
    public void PasswordChanged(PasswordBox passwordBox)
    {
      // Any non-empty password enables sign-in; the username is not checked here.
      CanSignIn = !string.IsNullOrEmpty(passwordBox.Password);
    }

    public bool CanSignIn
    {
      get { return _canSignIn; }
      private set { SetProperty(ref _canSignIn, value, "CanSignIn"); }
    }

    /// <summary>
    /// Sign in to the portal with the provided username and password.
    /// </summary>
    /// <param name="passwordBox">Control holding the password field.</param>
    public void SignIn(PasswordBox passwordBox)
    {
      if (string.IsNullOrEmpty(passwordBox.Password))
      {
        ErrorMessage = Resources.Localization.StringResources.SignInInvalid;
        return;
      }

      DoSignIn(passwordBox.Password);
    }

    async void DoSignIn(string password)
    {
      if (string.IsNullOrEmpty(password))
      {
        ErrorMessage = Resources.Localization.StringResources.SignInInvalid;
        return;
      }

      // Cleared again after the portal call returns, before the result is examined.
      IsBusy = true;

      var isSignInSuccessful = false;
      // Captured so the mode used for this attempt can be written back after signing out on
      // failure.
      var authenticateType = Infrastructure.Portal.Authentication;
      // Certificate and NetworkIWA modes call nothing here, leaving isSignInSuccessful false and
      // taking the error path.
      if (authenticateType == PortalAuthentication.Token)
        isSignInSuccessful = await Infrastructure.Portal.SignIn(_username, password, _rememberPassword);
      else if (authenticateType == PortalAuthentication.NetworkHttp)
      {
        // A backslash separates domain from user, so "CORP\jsmith" gives domain "CORP" and user
        // "jsmith"; a name without a backslash, or a null one, goes in as the user alone.
        var usernames = (_username ?? string.Empty).Split('\\');
        NetworkCredential credential = null;
        if (usernames.Length > 1)
          credential = new NetworkCredential(usernames[1], password, usernames[0]);
        else
          credential = new NetworkCredential(_username, password);

        isSignInSuccessful = await Infrastructure.Portal.SignIn(credential, _rememberPassword);
      }

      IsBusy = false;

      // Restore the authentication type and respond with error message if the sign in has failed.
      if (!isSignInSuccessful || Infrastructure.Portal.Instance.CurrentUser == null)
      {
        Infrastructure.Portal.SignOut(SignOutReason.Default);

        Infrastructure.Portal.Authentication = authenticateType;

        ErrorMessage = Resources.Localization.StringResources.SignInInvalid;
      }
      else if (!Infrastructure.Portal.CurrentUserRole.HasValue)
      {
        Infrastructure.Portal.SignOut(SignOutReason.Default);
        Infrastructure.Portal.Authentication = authenticateType;

        ErrorMessage = Resources.Localization.StringResources.NonOrganizationAccount;
      }
      else
      {
        ErrorMessage = null;
        // When SignIn() has not created _tcs, a success just clears the error.
        if (_tcs != null)
          _tcs.SetResult(true);
      }
    }
    #endregion

    async Task<bool> AutoSignIn()
    {
      switch (Infrastructure.Portal.Authentication)
      {
        // For ArcGIS token-based or HttpNetworkCredential-based (NetworkHttp) authentication, sign in with cachedSignInInfo.
        case PortalAuthentication.Token:
        case PortalAuthentication.NetworkHttp:
          return await AutoTokenSignIn();

        // For IWA authentication, always sign in with NetworkCredential
        case PortalAuthentication.NetworkIWA:
          return await AutoNetworkSignIn();

        case PortalAuthentication.Certificate:
          return await AutoCertificateSignIn();

        default:
          // Unlisted modes fall back to the cached-credential path.
          return await AutoTokenSignIn();
      }
    }

    async Task<bool> AutoTokenSignIn()
    {
      // Tries the cached credential first. Anonymous access is attempted only when that fails and
      // AllowAnonymousAccess is set, and it counts as success only if the portal reports Anonymous
      // access; any exception counts as failure.
      var flag = await Infrastructure.Portal.SignInUsingCachedCredential(Infrastructure.Portal.Authentication);
      if (!flag && AllowAnonymousAccess)
      {
        try
        {                   
          flag = (await Infrastructure.Portal.SignInAnonymously()) == ESRI.ArcGIS.Client.Portal.PortalAccess.Anonymous;
        }
        catch
        {
          flag = false;
        }
      }

      if(flag == false)
      {
        // Reveals the fields so the user can sign in manually.
        ShowUsernamePassword = true;
        return false;
      }
      else
        return true;
    }

    async Task<bool> AutoCertificateSignIn()
    {
      return await Infrastructure.Portal.SignIn(ClientCertificate);
    }

    async Task<bool> AutoNetworkSignIn()
    {
      // IWA signs in with the process's default Windows credentials and does not ask the portal to
      // remember them.
      return await Infrastructure.Portal.SignIn(CredentialCache.DefaultCredentials, false);
    }

    public bool IsBusy
    {
      get
      {
        return _isBusy;
      }
      set
      {
        SetProperty(ref _isBusy, value, "IsBusy");
      }
    }

    public string Instruction
    {
      get
      {
        // Fills the instruction with the portal's name, or the ArcGIS Online string when no portal
        // instance exists.
        return string.Format(Resources.Localization.StringResources.SignInInstruction, Infrastructure.Portal.Instance != null ? Infrastructure.Portal.Instance.ArcGISPortalInfo.PortalName : Resources.Localization.StringResources.ArcGISOnline);
      }
    }

    public void ForgotPassword()
    {
      // Opens the help URL with the system's default handler.
      Process.Start(new ProcessStartInfo(SignInAppSettings.LoginHelpUrl));
    }

    public bool AllowAnonymousAccess
    {
      get;
      set;
    }

    public async Task<bool> SignIn()
    {
      // Shows busy only when automatic sign-in can proceed without user input: a cached
      // credential, certificate or IWA.
      IsBusy = Infrastructure.Portal.IsCredentialCached || Infrastructure.Portal.Authentication == PortalAuthentication.Certificate || Infrastructure.Portal.Authentication == PortalAuthentication.NetworkIWA;

      if (await AutoSignIn())
      {
        // Wait briefly only when signing in automatically.
        await Task.WhenAny(Task.Delay(1000));

        return true;
      }

      IsBusy = false;

      // Reused across calls, so once a manual sign-in has completed it, later calls whose
      // automatic attempt fails return true at once.
      if (_tcs == null)
        _tcs = new TaskCompletionSource<bool>();

      return await _tcs.Task;
    }
  }
}

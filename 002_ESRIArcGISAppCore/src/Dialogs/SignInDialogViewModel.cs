/*
 * Drives a sign-in dialog: it checks a portal URL by connecting anonymously, then signs in through
 * a child sign-in view model, and keeps a most-recent-first history of portal URLs in the
 * settings. Construction picks the starting URL from the settings. It validates at once when
 * portal selection is disallowed, and otherwise only when a cached sign-in is requested.
 * ValidatePortal writes the normalized URL into the static Portal state and clears its network
 * challenge callback while connecting. The saved callback is put back on the cached-skip branch,
 * at the end of SignIn, or in the error handler. SignIn picks OAuth or token sign-in, mirrors the
 * child's busy flag, awaits an optional initialization callback after success, and then sets
 * DialogResult.
 */
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Resources.Localization;
using ESRI.ArcGIS.AppCore.SignIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Dialogs
{
    class SignInDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Child sign-in view model; replacing it through the property always resets IsBusy to
        /// false.
        /// </summary>
        private ISignIn _authenticationViewModel;
        private bool _isBusy;
        private string _title;
        private string _portalUrl;
        private string _errorMessage;
        /// <summary>
        /// Callback captured in Init before validation clears it, so it can be put back after each
        /// attempt.
        /// </summary>
        private Portal.CredentialChallengeDelegate _networkCallBack;
        private string _statusMessage = StringResources.SigningIn;
        private bool _showSignInStatus = true;
        public SignInDialogViewModel(ISignInAppSettings signInSettings, bool tryCachedSignIn)
        {
            Init(signInSettings, tryCachedSignIn);
        }

        public SignInDialogViewModel(ISignInAppSettings signInSettings, bool tryCachedSignIn, Func<Task> initializecallBack)
        {
           _initializecallBack = initializecallBack;
           Init(signInSettings, tryCachedSignIn);
        }

        /// <summary>
        /// As async void, this returns to the constructor at the first await, so the dialog is
        /// built before validation finishes.
        /// </summary>
        private async void Init(ISignInAppSettings signInSettings, bool tryCachedSignIn)
        {
            _networkCallBack = Portal.NetworkChallengeCallback;
            SignInSettings = signInSettings;

            // Must run before validation, which reads PortalUrl.
            SetSelectedItem();
            if (!signInSettings.AllowPortalSelection)
            {
                ValidatePortal();
            }
            else
            {
                if (tryCachedSignIn)
                {
                    if (!await ValidatePortal(true))
                    {
                        // A false result means no sign-in was carried out or it failed, so the
                        // status gives way to URL entry.
                        ShowSignInStatus = false;
                    }
                }
                else
                    ShowSignInStatus = false;
            }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, () => Title); }
        }
        /// <summary>
        /// On a successful trial sign-in the session is flagged as trial and the dialog closes with
        /// true; otherwise a message box appears and the dialog stays open.
        /// </summary>
        public async void TryItNow()
        {
            if (await DoTrialSignIn() == true)
            {
                Portal.IsTrial = true;
                DialogResult = true;
                Ok();
            }
            else
            {
                DialogManager.ShowMessageBox(StringResources.TrialSigInFailed, StringResources.TryItTitle);
            }
                
        }
        public List<string> UrlHistory
        {
            get
            {
                // Returned as stored, so this can be null when the settings hold no history.
                return SignInSettings.PortalHistory;
            }
        }

        public ISignInAppSettings SignInSettings { get; private set; }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            private set
            {
                SetProperty(ref _errorMessage, value, () => ErrorMessage);
            }
        }

        public string PortalUrl
        {
            get
            {
                return _portalUrl;
            }
            set
            {
                // The value is trimmed first; SetProperty returns false when nothing changed, so
                // an identical URL leaves the child model and error message alone.
                if (!SetProperty(ref _portalUrl, value != null ? value.Trim() : value, () => PortalUrl))
                {
                    return;
                }

                AuthenticationViewModel = null;
                ErrorMessage = "";

                NotifyPropertyChanged(() => IsValid);
            }
        }
        public bool IsValid
        {
            get
            {
                // Only non-empty text that the Uri constructor accepts in RelativeOrAbsolute mode
                // passes, so a bare host name with no scheme counts as valid.
                if (string.IsNullOrEmpty(PortalUrl))
                {
                    return false;
                }

                try
                {
                    var createUri = new Uri(PortalUrl,UriKind.RelativeOrAbsolute);
                }
                catch
                {
                    return false;
                }

              

                return true;

            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                SetProperty(ref _isBusy, value, () => IsBusy);
            }
        }

        public ISignIn AuthenticationViewModel
        {
            get
            {
                return _authenticationViewModel;
            }
            set
            {
                // An unchanged value leaves IsBusy as it is.
                if (!SetProperty(ref _authenticationViewModel, value, () => AuthenticationViewModel))
                {
                    return;
                }

                IsBusy = false;
            }
        }

        public bool ShowSignInStatus
        {
            get { return _showSignInStatus; }
            set { SetProperty(ref _showSignInStatus, value, () => ShowSignInStatus); }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetProperty(ref _statusMessage, value, () => StatusMessage); }
        }

        private Func<Task> _initializecallBack;

        /// <summary>
        /// Guards the fire-and-forget overload against overlapping runs; BackToOrgUrl also resets
        /// it.
        /// </summary>
        private bool _isValidating;



        /// <summary>
        /// Entry point for URL entry and for a fixed portal; the overload's result is discarded
        /// here.
        /// </summary>
        public async void ValidatePortal()
        {
            if (_isValidating) return;
            _isValidating = true;
            await ValidatePortal(false);
            _isValidating = false;

        }

        /// <summary>
        /// Validates the specified portal; returns true if sign-in was carried out for it
        /// </summary>
        public async Task<bool> ValidatePortal(bool tryCachedSignIn)
        {
          
            ErrorMessage = null;
            if (!IsValid || string.IsNullOrEmpty(PortalUrl))
            {
                return false;

            }
            try
            {
                SetPortalUrl();
                try
                {
                    // The callback is cleared so the anonymous connection does not raise a network
                    // credential challenge.
                    Portal.NetworkChallengeCallback = null;
                    await Portal.SignInAnonymously();
                }
                catch (Exception)
                {

                    // A failed anonymous connection is tolerated only for a NetworkHttp portal or
                    // when Certificate authentication is configured; any other failure goes to the
                    // outer catch.
                    if (Portal.Authentication != PortalAuthentication.NetworkHttp && SignInSettings.AuthenticationType != PortalAuthentication.Certificate)
                    {
                        throw;
                    }
                }
                // Sign-in goes ahead unless a cached attempt finds no cached credentials on a
                // portal using neither IWA nor certificate authentication. Example: a cached
                // attempt on a Token portal with nothing cached restores the callback and returns
                // false.
                if (!tryCachedSignIn || Portal.CachedSignInExists || Portal.Authentication == PortalAuthentication.NetworkIWA || Portal.Authentication == PortalAuthentication.Certificate)
                {
                    // Saved first because SignIn reads SignInSettings.PortalUrl to update the
                    // history.
                    SignInSettings.PortalUrl = PortalUrl;
                    await SignIn();
                }
                else
                {
                    Portal.NetworkChallengeCallback = _networkCallBack;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure restores the callback, drops the child model, hides the status and
                // shows the exception text.
                Portal.NetworkChallengeCallback = _networkCallBack;
                BackToOrgUrl();
                ShowSignInStatus = false;
                IsBusy = false;
                ErrorMessage = ex.Message;

                return false;
            }
        }
        /// <summary>
        /// Trial Sign-in to use ArcGIS.com Resource
        /// </summary>
        public async Task<bool> DoTrialSignIn()
        {
            // Points the static Portal at TrialUrl with token authentication, which replaces any
            // URL set earlier by SetPortalUrl.
            Portal.Authentication = PortalAuthentication.Token;
            Portal.Url = string.Format("{0}/sharing/rest/", SignInSettings.TrialUrl);
            Portal.HomeUrl = string.Format("{0}/home/", SignInSettings.TrialUrl);
            Portal.OriginalUrl = SignInSettings.TrialUrl;
            return await Portal.SignIn(SignInSettings.TrialUserName, SignInSettings.TrialPassword, false);
        }

        public void ShowHelp()
        {
           System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(SignInSettings.HelpUrl));
        }

        


        private void SetSelectedItem()
        {
            // A saved URL wins; otherwise the first history entry, which is the most recent, is
            // used.
            PortalUrl = SignInSettings.PortalUrl;
            if (string.IsNullOrEmpty(PortalUrl) && SignInSettings.PortalHistory != null && SignInSettings.PortalHistory.Count > 0)
                PortalUrl = SignInSettings.PortalHistory[0];
        }

        public void BackToOrgUrl()
        {
            _isValidating = false;
            // Clearing the child model also sets IsBusy to false through its setter.
            AuthenticationViewModel = null;
        }


        private async Task SignIn()
        {

            // Does nothing when no URL was saved, so DialogResult stays unset.
            if (!string.IsNullOrEmpty(SignInSettings.PortalUrl))
            {
                if (SignInSettings.PortalHistory == null)
					SignInSettings.PortalHistory = new List<string>();
				
                // Matching ignores case. Example: history [a, B] with current "b" becomes [B, a],
                // so the stored casing of the entry is kept and no duplicate is added.
                string[] currentItems = SignInSettings.PortalHistory.Where(IsCurrentPortalUrl).ToArray();
				
                if (currentItems == null || currentItems.Length <= 0)
                {
                    //if this is a new entry
					SignInSettings.PortalHistory.Insert(0, SignInSettings.PortalUrl);
                }
                else
                {
                    foreach (string x in currentItems)
                    {
                        //move the existing entry to the top
                        if (SignInSettings.PortalHistory.Remove(x))
							SignInSettings.PortalHistory.Insert(0, x);
                    }
                }
                 

                var oauth = false;
                // OAuth is chosen only when the portal does not use certificate, IWA or HTTP
                // authentication, its info reports OAuth support and the settings ask for Auto.
                if (Portal.Authentication != PortalAuthentication.Certificate && Portal.Authentication != PortalAuthentication.NetworkIWA && Portal.Authentication != PortalAuthentication.NetworkHttp)
                    oauth = Portal.Instance != null && Portal.Instance.ArcGISPortalInfo.SupportsOAuth && SignInSettings.AuthenticationType == PortalAuthentication.Auto;
                if (oauth)
                {
                    Portal.Authentication = PortalAuthentication.OAuth2;
                    AuthenticationViewModel = new OAuthSignInViewModel(SignInSettings);
                }
                else
                {
                    AuthenticationViewModel = new TokenSignInViewModel(SignInSettings);
                    // With a fixed portal and a non-Auto type configured, the setting overrides
                    // the portal's authentication; OAuth2 is then turned back into Token because
                    // this branch uses the token view model.
                    Portal.Authentication = (SignInSettings.AllowPortalSelection == false && SignInSettings.AuthenticationType != PortalAuthentication.Auto) ? SignInSettings.AuthenticationType : Portal.Authentication;
                    if (Portal.Authentication == PortalAuthentication.Certificate)
                    {
                        // An existing client certificate is reused; otherwise one is selected for
                        // Portal.Url.
                        if (Portal.CurrentClientCertificate == null)
                            ((TokenSignInViewModel)AuthenticationViewModel).ClientCertificate = Util.SelectClientAuthenticationCertificate(Portal.Url);
                        else
                            ((TokenSignInViewModel)AuthenticationViewModel).ClientCertificate = Portal.CurrentClientCertificate;
                    }
                    else if (Portal.Authentication == PortalAuthentication.OAuth2)
                        Portal.Authentication = PortalAuthentication.Token;
                }

                // Subscribed only for the duration of the sign-in, so the dialog's busy flag
                // follows the child's.
                AuthenticationViewModel.PropertyChanged += AuthenticationViewModel_PropertyChanged;
                // For these types the status shows only when no credential is cached.
                if (Portal.Authentication == PortalAuthentication.OAuth2 || Portal.Authentication == PortalAuthentication.Token || Portal.Authentication == PortalAuthentication.NetworkHttp)
                    ShowSignInStatus = !Portal.IsCredentialCached;

                bool signedIn = await AuthenticationViewModel.SignIn();
                if (signedIn)
                {
                    // The status changes while the optional callback is awaited, so DialogResult
                    // is set only after initialization ends.
                    StatusMessage = StringResources.Initializing;
                    if (_initializecallBack != null)
                        await _initializecallBack();
                }

                Portal.NetworkChallengeCallback = _networkCallBack;
                AuthenticationViewModel.PropertyChanged -= AuthenticationViewModel_PropertyChanged;
                DialogResult = signedIn;
            }
        }

        private void AuthenticationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => AuthenticationViewModel.IsBusy))
            {
                IsBusy = AuthenticationViewModel.IsBusy;
                // The status stays visible exactly while the child reports busy.
                ShowSignInStatus = IsBusy;
            }
        }

        private void SetPortalUrl()
        {
            // The scheme check matches anywhere in the text, ignoring case, and a URL without one
            // gets https. Assigning PortalUrl here also clears the child model and error through
            // its setter.
            if (!PortalUrl.ToLower().Contains("http://") && !PortalUrl.ToLower().Contains("https://"))
            {
                PortalUrl = string.Format("https://{0}", PortalUrl);
            }

            Portal.Url = string.Format("{0}/sharing/rest/", PortalUrl.TrimEnd(new char[]{'/'}));
            Portal.HomeUrl = string.Format("{0}/home/", PortalUrl.TrimEnd(new char[] { '/'}));
            Portal.OriginalUrl = PortalUrl;
        }

        private bool IsCurrentPortalUrl(string url)
        {
            // Case-insensitive comparison against the saved URL, used as the history match
            // predicate.
            return String.Compare(url, SignInSettings.PortalUrl, true) == 0;
        }
    }
}

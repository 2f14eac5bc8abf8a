/*
 * Drives a sign-in dialog for a secured service URL. The constructor splits the URL into a host
 * and a service name for display, and UserName, IsBusy and the password-empty flag feed CanSignIn.
 * SignIn builds a credential either by requesting a token through IdentityManager or by wrapping a
 * NetworkCredential. It then saves or deletes the stored credential according to RememberPassword
 * and closes the dialog by setting DialogResult. A failed attempt leaves the dialog open with
 * SignInFailed set.
 */
using System;
using System.Security;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using Credential = ESRI.ArcGIS.Client.IdentityManager.Credential;

namespace ESRI.ArcGIS.AppCore.Dialogs
{
    internal class ServiceSignInDialogViewModel : DialogViewModel
    {
        #region Fields

        private readonly PortalAuthentication _authenticationType;

        private string _userName;
        private bool _isBusy;
        private bool _signInFailed;
        private bool _rememberPassword;
        private bool _isPasswordEmpty = true;

        #endregion

        #region Constructor

        public ServiceSignInDialogViewModel(string url, PortalAuthentication authenticationType = PortalAuthentication.Token)
        {
            Url = url;
            _authenticationType = authenticationType;
            // new Uri throws for a relative or malformed url, so the caller must pass an absolute
            // address.
            var uri = new Uri(url);
            ServerName = uri.Host;
            ServiceName = GetServiceName(uri);
        }

        #endregion

        #region Properties

        public string Url { get; private set; }

        public string ServerName { get; private set; }

        public string ServiceName { get; private set; }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (SetProperty(ref _userName, value, "UserName"))
                {
                    NotifyPropertyChanged(() => CanSignIn);
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (SetProperty(ref _isBusy, value, "IsBusy"))
                {
                    NotifyPropertyChanged(() => CanSignIn);
                }
            }
        }

        public bool SignInFailed
        {
            get { return _signInFailed; }
            set { SetProperty(ref _signInFailed, value, "SignInFailed"); }
        }

        public bool RememberPassword
        {
            get { return _rememberPassword; }
            set { SetProperty(ref _rememberPassword, value, "RememberPassword"); }
        }

        public bool CanSignIn
        {
            // IsBusy is part of the test so a second sign-in cannot start while one is awaiting
            // the server.
            get { return !IsBusy && !string.IsNullOrEmpty(UserName) && !_isPasswordEmpty; }
        }

        public void PasswordChanged(PasswordBox passwordBox)
        {
            _isPasswordEmpty = string.IsNullOrEmpty(passwordBox.Password);
            NotifyPropertyChanged(() => CanSignIn);
        }

        #endregion

        #region Commands

        public Credential Credential { get; private set; }
        /// <summary>
        /// Being async void, the caller cannot await it; the outcome shows only through IsBusy,
        /// SignInFailed, Credential and DialogResult.
        /// </summary>
        public async void SignIn(PasswordBox passwordBox)
        {
            if (string.IsNullOrEmpty(passwordBox.Password))
            {
                SignInFailed = true; 
                return;
            }

            SignInFailed = false;
            IsBusy = true;

            // Both values are copied before the await, so later edits in the dialog do not change
            // what is sent.
            var userName = UserName;
            var password = passwordBox.Password;

            if (_authenticationType == PortalAuthentication.Token)
            {
                // Exceptions from token generation are swallowed; the null check after IsBusy is
                // cleared turns a missing Credential into SignInFailed.
                try
                {
                    Credential = await IdentityManager.Current.GenerateCredentialTaskAsync(Url, userName, password, null);
                }
                catch {}
            }
            else if (_authenticationType == PortalAuthentication.NetworkHttp)
            {
                // For NetworkHttp no request is sent here; the user name and password are wrapped
                // as given.
                Credential = new Credential
                {
                    Url = Url,
                    Credentials = new System.Net.NetworkCredential(userName, password)
                };
            }

            IsBusy = false;

            if (Credential == null)
            {
                SignInFailed = true;
                return;
            }

            // Not remembering deletes any stored entry under this URL's key, so an earlier saved
            // password does not outlive this choice.
            var key = Portal.GetCredentialManagerKey(Url, true);

            if (RememberPassword)
                CredentialManager.SaveCredential(key, new System.Net.NetworkCredential(userName, password), Portal.ClientAppType);
            else
                CredentialManager.DeleteCredential(key);

            DialogResult = true; // close the dialog
        }
        #endregion

        /// <summary>
        /// Returns the path after the last "rest/services/", cut before a trailing FeatureServer or
        /// MapServer segment, or null when the marker is absent. For
        /// "/arcgis/rest/services/Folder/Parcels/FeatureServer/0" the text after the marker is
        /// "Folder/Parcels/FeatureServer/0", and cutting at "/FeatureServer" leaves
        /// "Folder/Parcels".
        /// </summary>
        private string GetServiceName(Uri uri)
        {
            const string marker = "rest/services/";
            int index = uri.AbsolutePath.ToLower().LastIndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return null;

            string name = uri.AbsolutePath.Substring(index + marker.Length, uri.AbsolutePath.Length - index - marker.Length);

            index = name.ToLower().LastIndexOf("/featureserver", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
                return name.Substring(0, index);

            index = name.ToLower().LastIndexOf("/mapserver", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
                return name.Substring(0, index);

            // A name with neither segment, such as "Folder/Parcels" from a URL that ends there, is
            // returned whole.
            return name;
        }
    }
}

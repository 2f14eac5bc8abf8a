/*
 * Drives the chat sign-in dialog: the constructor reuses the saved ConnectionInfo or starts with
 * an empty server on port 5222, SetPassword prefills the password from the credential store, and
 * Connection lets the user change the port. SignIn opens a new UserSession and, on success, stores
 * or removes the saved credential, writes the connection settings back, hands the session to the
 * chat widget and switches it to the main screen.
 */
using System.Net;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class SignInViewModel : DialogViewModel
    {
        private bool _isBusy;
        private bool _signInFailed;
        private UserSession _userSession;
        private ConnectionInfo _connectionInfo;
        private ChatWidgetViewModel _chatWidgetViewModel;

        /// <summary>
        /// Settings with no ConnectionInfo, as saved after a sign-in without RememberMe, fall back
        /// to the defaults.
        /// </summary>
        public SignInViewModel(ChatWidgetViewModel chatWidgetViewModel)
        {
            _chatWidgetViewModel = chatWidgetViewModel;
            var chatLocalSettings = WidgetSettings.LoadWidgetSettings<ChatLocalSettings>(_chatWidgetViewModel);
            if (chatLocalSettings == null || chatLocalSettings.ConnectionInfo == null)
                ConnectionInfo = new ConnectionInfo() { Server = "", RememberMe = false, BOSH = false, Port = 5222 };
            else
                ConnectionInfo = chatLocalSettings.ConnectionInfo;
        }

        public ConnectionInfo ConnectionInfo
        {
            get { return _connectionInfo; }
            set { SetProperty(ref _connectionInfo, value, "ConnectionInfo"); }
        }

        // Indicates that the sign in failed
        public bool SignInFailed
        {
            get { return _signInFailed; }
            private set { SetProperty(ref _signInFailed, value, "SignInFailed"); }
        }

        #region SignIn

        // Attempt to sign-in based on the supplied connection information
        public async void SignIn(PasswordBox passwordBox)
        {
            // IsBusy stays true across the awaited sign-in and is cleared at the end on both
            // outcomes.
            IsBusy = true;
            UserSession = new UserSession();

            // The password is read from the box's SecureString and is reused below when saving the
            // credential.
            var signIn = await UserSession.SignIn(ConnectionInfo, passwordBox.SecurePassword);
            if (!signIn)
            {
                SignInFailed = true;
            }
            else
            {
                SignInFailed = false;
                // Save the server & user name URL to registry/KeyValue store
                string credentialsKey = Portal.GetCredentialManagerKey(ConnectionInfo.Server, true);
                if (ConnectionInfo.RememberMe)
                {
                    CredentialManager.SaveCredential(credentialsKey, new NetworkCredential(ConnectionInfo.Username, passwordBox.SecurePassword), Portal.ClientAppType);
                }
                else
                {
                    // Without RememberMe the stored credential is removed and ConnectionInfo is
                    // cleared, so the settings below are saved with no connection details.
                    CredentialManager.DeleteCredential(credentialsKey);
                    ConnectionInfo = null;
                }
                // Settings are reloaded so the stored FontInfo is kept while only ConnectionInfo
                // is replaced.
                var chatLocalSettings = WidgetSettings.LoadWidgetSettings<ChatLocalSettings>(_chatWidgetViewModel);
                if (chatLocalSettings == null)
                    chatLocalSettings = new ChatLocalSettings();

                chatLocalSettings.ConnectionInfo = ConnectionInfo;

                WidgetSettings.SaveWidgetSettings<ChatLocalSettings>(_chatWidgetViewModel, chatLocalSettings);

                // The widget takes over the session before the main screen is built from it.
                _chatWidgetViewModel.UserSession = UserSession;
                _chatWidgetViewModel.ActiveScreen = new MainViewModel(_chatWidgetViewModel, UserSession);
                // References to the widget, session and connection are dropped once the widget
                // owns the session.
                _chatWidgetViewModel = null;
                UserSession = null;
                ConnectionInfo = null;
            }
            IsBusy = false;
        }


        public void SetPassword(UIElement element)
        {
            PasswordBox passwordBox = element as PasswordBox;
            // Credentials are keyed by server, so the password found depends on the
            // ConnectionInfo.Server loaded in the constructor.
            var credentialsKey = Portal.GetCredentialManagerKey(ConnectionInfo.Server, true);
            var credentials = CredentialManager.GetCredential(credentialsKey, Portal.ClientAppType);
            if (credentials != null)
            {
                passwordBox.Password = credentials.Password;
            }
        }
        #endregion SignIn

        #region Connection

        public void Connection()
        {
            var connectionDialogViewModel = new ConnectionDialogViewModel() { Port = ConnectionInfo.Port.ToString() };
            // A cancelled or closed dialog (false or null) leaves the port unchanged.
            bool? result = DialogManager.ShowDialog((DialogViewModel)connectionDialogViewModel, this);
            if (result == null || ((bool)result == false))
                return;
            int port = 5222;
            // The dialog's port text is parsed and written back to ConnectionInfo.
            int.TryParse(connectionDialogViewModel.Port, out port);
            ConnectionInfo.Port = port;
        }
        #endregion

        #region IsBusy

        // See if our view model is busy (via Async operation) to potentially update UI
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        #endregion IsBusy

        #region UserSession

        public UserSession UserSession
        {
            get { return _userSession; }
            set { SetProperty(ref _userSession, value, "UserSession"); }
        }

        #endregion UserSession

    }
}

/*
 * Holds the state of a dialog that asks for a network user name and password for a titled URL. The
 * view hands its PasswordBox to PasswordChanged, which keeps the password as a SecureString and
 * records whether it is empty. That flag and UserName together decide CanOk, and both paths raise
 * change notice for it, so the OK button follows every edit.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Dialogs
{
    internal class NetworkSignInDialogViewModel : DialogViewModel
    {
        #region Fields

        private string _userName;
        /// <summary>
        /// Starts true so OK stays disabled until the first password edit.
        /// </summary>
        private bool _isPasswordEmpty = true;

        #endregion

        #region Constructor

        public NetworkSignInDialogViewModel(string title, string url)
        {
            Url = url;
            Title = title;
        }

        #endregion

        #region Properties

        public string Title { get; private set; }

        public string Url { get; private set; }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (SetProperty(ref _userName, value, "UserName"))
                {
                    NotifyPropertyChanged(() => CanOk);
                }
            }
        }

        public SecureString Password { get; private set; }
        #endregion

        #region Commands

        public void PasswordChanged(PasswordBox passwordBox)
        {
            Password = passwordBox.SecurePassword;
            _isPasswordEmpty = string.IsNullOrEmpty(passwordBox.Password);
            NotifyPropertyChanged(() => CanOk);
        }
        #endregion

        public override bool CanOk
        {
            get { return !_isPasswordEmpty && !string.IsNullOrEmpty(UserName); }
        }
    }
}

/*
 * View model for the add-contact dialog, holding the entered username and nickname and deciding
 * whether the dialog can be confirmed.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class AddContactDialogViewModel : DialogViewModel
    {
        private string _username;
        public string Username
        {
            get
            {
                return _username;
            }
            set 
            {
                SetProperty(ref _username, value, "Username");
                // CanOk has no backing field and is computed from both properties, so each setter
                // raises its change; otherwise bindings would keep a stale value.
                NotifyPropertyChanged(() => this.CanOk);
            }
        }

        private string _nickname;
        public string Nickname
        {
            get
            {
                return _nickname;
            }
            set
            {
                SetProperty(ref _nickname, value, "Nickname");
                NotifyPropertyChanged(() => this.CanOk);
            }
        }

        public override bool CanOk
        {
            get
            {
                // Whitespace counts as filled: a username of " " passes this check.
                if (string.IsNullOrEmpty(Username) ||  string.IsNullOrEmpty(Nickname))
                {
                    return false;
                }
                
                return true;
            }
        }
    }
}

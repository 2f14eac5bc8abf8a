/*
 * Dialog view model for renaming a contact: the nickname starts as the contact's display name, and
 * the dialog can confirm only while the nickname is non-empty.
 */
using System.Linq.Expressions;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class NicknameDialogViewModel : DialogViewModel
    {
        private string _nickname;

        public NicknameDialogViewModel(Contact contact)
        {
            // The instructions format string receives the display name and the bare Jid as its two
            // arguments.
            Instructions = string.Format(StringResources.RenameContactInstructions, contact.DisplayName, contact.RosterItem.Jid.Bare);

            Nickname = contact.DisplayName;
        }
        
        public string Instructions { get; private set; }

        public string Nickname
        {
            get { return _nickname; }
            set
            {
                SetProperty(ref _nickname, value);

                // Raised after every change so the dialog re-reads CanOk, which depends on
                // Nickname.
                NotifyPropertyChanged(() => CanOk);
            }
        }

        public override bool CanOk
        {
            get
            {
                if (string.IsNullOrEmpty(Nickname))
                {
                    return false;
                }
                return true;
            }
        }
    }
}

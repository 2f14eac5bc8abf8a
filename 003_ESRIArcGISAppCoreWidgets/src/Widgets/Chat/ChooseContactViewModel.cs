/*
 * Wraps one roster contact as a selectable row in the choose-contacts dialog, reporting selection
 * changes back to the owning dialog view model.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using Matrix;
using Matrix.Xml;
using Matrix.Xmpp.Roster;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class ChooseContactViewModel : ViewModel
    {
        private Contact _contact;
        private bool _isIncluded;

        ChooseContactsDialogViewModel _chooseVM;

        public ChooseContactViewModel(ChooseContactsDialogViewModel chooseVM, Contact contact)
        {
            _chooseVM = chooseVM;

            _contact = contact;
            // The contact is dereferenced immediately, so it must not be null.
            DisplayName = contact.DisplayName;

            if (string.IsNullOrEmpty(DisplayName))
            {
                // When the contact has no display name, the bare JID is shown instead. DisplayName
                // is set only here, so the Contact setter does not update it.
                DisplayName = contact.RosterItem.Jid.Bare;
            }
        }

        public Contact Contact
        {
            get
            {
                return _contact;
            }
            set
            {
                SetProperty(ref _contact, value, "Contact");
            }
        }

        public string DisplayName { get; private set; }

        public bool IsIncluded
        {
            get
            {
                return _isIncluded;
            }
            set
            {
                SetProperty(ref _isIncluded, value, "IsIncluded");
                // The parent's CanOk scans every row's IsIncluded, so each toggle must raise it on
                // the parent.
                _chooseVM.NotifyPropertyChanged(() => _chooseVM.CanOk);
            }
        }
    }
}

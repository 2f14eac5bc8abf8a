/*
 * Dialog view model that lists the session's contacts as checkable rows and allows confirmation
 * once any row is included.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class ChooseContactsDialogViewModel : DialogViewModel
    {
        public ChooseContactsDialogViewModel(UserSession userSession)
        {
            Contacts = new ObservableCollection<ChooseContactViewModel>();

            foreach (var contact in userSession.Contacts)
            {
                // Each row gets this instance so that toggling it can refresh CanOk here. The list
                // is filled only in this constructor.
                Contacts.Add(new ChooseContactViewModel(this, contact));
            }
        }

        public ObservableCollection<ChooseContactViewModel> Contacts { get; private set; }

        public override bool CanOk
        {
            get
            {
                // An empty list, or one with nothing included, yields false.
                foreach (var vm in Contacts)
                {
                    if (vm.IsIncluded)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}

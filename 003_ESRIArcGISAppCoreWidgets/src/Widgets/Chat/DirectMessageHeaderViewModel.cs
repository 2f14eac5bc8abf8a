/*
 * Holds the contact and the owning tab for a direct-message header; Close asks the main view model
 * to remove that tab, and Deactivate drops all three references.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
	internal class DirectMessageHeaderViewModel : ViewModel, IScreen
	{
		private MainViewModel _mainViewModel;


		public DirectMessageHeaderViewModel(MainViewModel mainViewModel, Contact contact, DirectMessageViewModel directMessageViewModel)
		{
			Contact = contact;
			_mainViewModel = mainViewModel;
			DirectMessageViewModel = directMessageViewModel;

			// Room occupants are shown by the resource part of their roster Jid, and other
			// contacts by their display name, both title-cased.
			DisplayName = (contact.RoomOccupant ? contact.RosterItem.Jid.Resource : contact.DisplayName).ToTitleCase();
		}


		public string DisplayName { get; private set; }

		public DirectMessageViewModel DirectMessageViewModel { get; private set; }


		public void Close()
		{
			_mainViewModel.RemoveTab(DirectMessageViewModel);
		}

		public Contact Contact { get; private set; }

		public void Activate()
		{
		}

		public void Deactivate()
		{
			Contact = null;
			DirectMessageViewModel = null;
			_mainViewModel = null;
		}
	}
}

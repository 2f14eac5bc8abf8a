/*
 * View model for one direct-message tab: it builds the messaging and header view models for a
 * contact and passes itself to the header, so that the header's Close can remove this tab.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
	
	internal class DirectMessageViewModel : ViewModel, IScreen
	{
		private bool _isActive;

		public DirectMessageViewModel(MainViewModel mainViewModel, Contact contact)
		{
			Messaging = new MessagingViewModel(mainViewModel, contact);
			Header = new DirectMessageHeaderViewModel(mainViewModel, contact, this);
		}

		public MessagingViewModel Messaging { get; private set; }
		public ViewModel Header { get; private set; }

		public void Activate()
		{
			Messaging.Activate();
		}

		public void Deactivate()
		{
			Messaging.Deactivate();
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				SetProperty(ref _isActive, value);
				// Forwards the tab's stored active state to the messaging view model on every set.
				Messaging.IsActive = _isActive;
			}
		}
	}
}

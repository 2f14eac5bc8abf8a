/*
 * Mirrors the session's contacts and bookmarked rooms into one list of view models. Activate fills
 * the list from the session and subscribes to both collections, and their change events add or
 * remove the matching view models. Deactivate unsubscribes and empties the list, so the next
 * Activate rebuilds it from scratch. The tab also opens the add-contact and options dialogs.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using Matrix;
using Matrix.Xmpp.Bookmarks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// The first chat tab: the roster contacts and the bookmarked rooms in one list (grouped by
    /// GroupName), kept in step with the session while the tab is active.
    /// </summary>
    internal class ChatTabViewModel : ViewModel, IScreen
    {
        private readonly ChatWidgetViewModel _chatWidgetViewModel;
        private readonly MainViewModel _mainViewModel;
        /// <summary>
        /// The list mixes ContactViewModel and BookmarkViewModel entries, hence the ViewModel
        /// element type.
        /// </summary>
        private readonly ObservableCollection<ViewModel> _contacts = new ObservableCollection<ViewModel>();

        public ChatTabViewModel(ChatWidgetViewModel chatWidgetViewModel, MainViewModel mainViewModel)
        {
            _chatWidgetViewModel = chatWidgetViewModel;
            _mainViewModel = mainViewModel;
            Contacts = new ReadOnlyObservableCollection<ViewModel>(_contacts);
        }

        public ReadOnlyObservableCollection<ViewModel> Contacts { get; private set; }

        /// <summary>
        /// The list is filled before the handlers are attached, contacts first and then bookmarks.
        /// </summary>
        public void Activate()
        {
            foreach (Contact contact in _mainViewModel.UserSession.Contacts)
                _contacts.Add(new ContactViewModel(_mainViewModel, this, contact));
            foreach (Conference conference in _mainViewModel.UserSession.FavoriteRooms)
                _contacts.Add(new BookmarkViewModel(_mainViewModel, conference));
            _mainViewModel.UserSession.Contacts.CollectionChanged += Contacts_CollectionChanged;
            _mainViewModel.UserSession.FavoriteRooms.CollectionChanged += FavoriteRooms_CollectionChanged;
        }

        public void Deactivate()
        {
            _mainViewModel.UserSession.Contacts.CollectionChanged -= Contacts_CollectionChanged;
            _mainViewModel.UserSession.FavoriteRooms.CollectionChanged -= FavoriteRooms_CollectionChanged;
            // Clearing after unsubscribing leaves no stale entries for the next Activate.
            _contacts.Clear();
        }

        private void Contacts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Contact contact in e.OldItems)
                    _contacts.Remove(_contacts.OfType<ContactViewModel>().First(vm => vm.Contact == contact));
            if (e.NewItems != null)
                foreach (Contact contact in e.NewItems)
                    _contacts.Add(new ContactViewModel(_mainViewModel, this, contact));
        }

        private void FavoriteRooms_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Conference conference in e.OldItems)
                    _contacts.Remove(_contacts.OfType<BookmarkViewModel>().First(vm => vm.Conference == conference));
            if (e.NewItems != null)
                foreach (Conference conference in e.NewItems)
                    _contacts.Add(new BookmarkViewModel(_mainViewModel, conference));
        }

        public void AddContact()
        {
            var dialog = new AddContactDialogViewModel();
            if (DialogManager.ShowDialog(dialog, this) == true)
                _mainViewModel.UserSession.AddContact(new Jid(dialog.Username), dialog.Nickname);
        }

        public void ShowOptions()
        {
            // The options dialog edits the chat widget view model passed in at construction.
            DialogManager.ShowDialog(new Options.ChatDialogViewModel(_chatWidgetViewModel), this);
        }
    }
}

/*
 * Presents one bookmarked conference room and sends the user's actions on it to the main view
 * model and its user session.
 */
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using Matrix.Xmpp.Bookmarks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class BookmarkViewModel : ViewModel
    {
        private MainViewModel _mainViewModel;

        public BookmarkViewModel(MainViewModel mainViewModel, Conference conference)
        {
            _mainViewModel = mainViewModel;
            Conference = conference;
            // The bookmark's nickname is shown first, and the room name is used when the nickname
            // is null or empty.
            DisplayName = conference.Nickname;

            if (string.IsNullOrEmpty(DisplayName))
                DisplayName = conference.Name;

            GroupName = StringResources.Rooms;
        }

        public Conference Conference { get; private set; }

        public string DisplayName { get; private set; }

        public string GroupName { get; private set; }

        public void JoinRoom()
        {
            _mainViewModel.JoinRoom(Conference);
        }

        public void JoinRoomAutomatically()
        {
            // Flips the flag on the shared Conference object and only then asks the session to
            // update the favorite rooms, so the new value is what gets updated.
            Conference.AutoJoin = !Conference.AutoJoin;
            _mainViewModel.UserSession.UpdateFavoriteRooms();
        }

        public void RemoveBookmark()
        {
            _mainViewModel.UserSession.RemoveFavoriteRoom(Conference);
        }

        /// <summary>
        /// Only a Yes answer continues; No and Cancel do nothing. The bookmark is removed only
        /// after the server reports the room deleted; otherwise an error box is shown and the
        /// bookmark stays.
        /// </summary>
        public async void DeleteRoom()
        {
            var result = DialogManager.ShowMessageBox(StringResources.DeleteRoomVerify, StringResources.DeleteRoom,
                System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                bool deleted = await _mainViewModel.UserSession.DeleteRoom(Conference);
                if (deleted)
                    _mainViewModel.UserSession.RemoveFavoriteRoom(Conference);
                else
                {
                    DialogManager.ShowMessageBox(StringResources.DeleteRoomFail, StringResources.DeleteRoom,
                 System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }
    }
}

/*
 * Code-behind for one bookmarked room entry; each click is forwarded to the BookmarkViewModel set
 * as DataContext, which does the actual work.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class BookmarkView : UserControl
      {
            public BookmarkView()
            {
                  InitializeComponent();
            }

        /// <summary>
        /// The cast is unchecked, so DataContext must be a BookmarkViewModel whenever these buttons
        /// can be clicked.
        /// </summary>
        private void JoinButton_Click(object sender, RoutedEventArgs e)
        {
            ((BookmarkViewModel)DataContext).JoinRoom();
        }

        private void AutoJoinCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ((BookmarkViewModel)DataContext).JoinRoomAutomatically();
        }

        private void RemoveBookmarkButton_Click(object sender, RoutedEventArgs e)
        {
            ((BookmarkViewModel)DataContext).RemoveBookmark();
        }

        private void DeleteRoomButton_Click(object sender, RoutedEventArgs e)
        {
            ((BookmarkViewModel)DataContext).DeleteRoom();
        }
      }
}

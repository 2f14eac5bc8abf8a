using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class BookmarkView : UserControl
      {
            /// <summary>
            /// Only loads the XAML; the behaviour is in BookmarkViewModel.
            /// </summary>
            public BookmarkView()
            {
                  InitializeComponent();
            }
      }
}

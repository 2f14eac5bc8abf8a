/*
 * Code-behind for the nickname dialog window; it only loads its XAML.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class NicknameDialogView : Window
    {
        public NicknameDialogView()
        {
            InitializeComponent();
        }
    }
}

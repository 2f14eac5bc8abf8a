/*
 * Window shell for the connection dialog; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for ConnectionDialogView.xaml
    /// </summary>
    internal partial class ConnectionDialogView : Window
    {
        public ConnectionDialogView()
        {
            InitializeComponent();
        }
    }
}
